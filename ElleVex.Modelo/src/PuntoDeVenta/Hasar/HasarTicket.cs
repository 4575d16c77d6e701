/*
 * Turns calls into one-line text commands for a fiscal printer and passes each line to the
 * inherited IF_WRITE, returning its integer result unchanged. Every line is "@" plus the command
 * name, then the arguments in parameter order, each preceded by "|". Strings are copied as given
 * with no escaping, doubles use invariant formatting, and Int16 values use default formatting. The
 * only state set here is Printer and SerialNumber in the constructor. No method records which
 * command came before, so any sequence the printer needs, such as opening a receipt before
 * printing items and closing it afterwards, is up to the caller.
 */
using System;
using FiscalNET;
using System.Globalization;
using ElleVex.ImpresoraFiscal;

namespace PuntoDeVenta.Hasar
{
    /// <summary>
    /// Each public command method is stateless: it builds a string, writes it and reports
    /// IF_WRITE's result, so calls can be made in any order from this class's side.
    /// </summary>
    public class HasarTicket : DriverFiscal
    {
        /// <summary>
        /// Sets neither Printer nor SerialNumber, so both keep whatever the base constructor leaves
        /// in them.
        /// </summary>
        public HasarTicket() : base()
        {
        }

        /// <summary>
        /// A null conexion throws on reading conexion.Modelo, before any property is assigned.
        /// </summary>
        public HasarTicket(ConexionImpresora conexion) : base()
        {
            this.Printer = conexion.Modelo;
            // Only the model comes from the connection. SerialNumber is set to the same literal
            // for every connection.
            this.SerialNumber = "27-0163848-435";
        }

        public int ConfigureControllerByBlock(Double dblVar1, Double dblVar2, Double dblVar3, String byVar4, String byVar5, String byVar6, String byVar7)
        {
            // Doubles are formatted with InvariantCulture, so the decimal separator is always '.'
            // whatever the machine's culture. For example, 1234.5 goes out as "1234.5" and never
            // as "1234,5".
            String vString = "@ConfigureControllerByBlock|" + dblVar1.ToString(CultureInfo.InvariantCulture) + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + dblVar3.ToString(CultureInfo.InvariantCulture) + "|" + byVar4 + "|" + byVar5 + "|" + byVar6 + "|" + byVar7;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Two text fields; a "|" inside either would be read as an extra field because nothing
        /// escapes it.
        /// </summary>
        public int ConfigureControllerByOne(String byVar1, String strVar2)
        {
            String vString = "@ConfigureControllerByOne|" + byVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }
        
        public int ChangeIVAResponsability(String byVar1)
        {
            String vString = "@ChangeIVAResponsability|" + byVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// The number is sent as text exactly as given; no digits or separators are checked or
        /// removed here.
        /// </summary>
        public int ChangeIBNumber(String strVar1)
        {
            String vString = "@ChangeIBNumber|" + strVar1;
            return this.IF_WRITE(vString);
        }
        
        public int StatusRequest()
        {
            // Commands without arguments are sent bare, with no trailing "|".
            String vString = "@StatusRequest";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Only the request is sent. Any data the printer returns is not read here, and the int is
        /// whatever IF_WRITE reports.
        /// </summary>
        public int GetConfigurationData()
        {
            String vString = "@GetConfigurationData";
            return this.IF_WRITE(vString);
        }
        
        public int GetInitData()
        {
            String vString = "@GetInitData";
            return this.IF_WRITE(vString);
        }
        
        public int GetPrinterVersion()
        {
            String vString = "@GetPrinterVersion";
            return this.IF_WRITE(vString);
        }
        
        public int HistoryCapacity()
        {
            String vString = "@HistoryCapacity";
            return this.IF_WRITE(vString);
        }
        
        public int DailyClose(String byVar1)
        {
            String vString = "@DailyClose|" + byVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// The two date-like fields are plain strings, so their format must already match what the
        /// printer expects; nothing here converts dates.
        /// </summary>
        public int DailyCloseByDate(String strVar1, String strVar2, String byVar3)
        {
            String vString = "@DailyCloseByDate|" + strVar1 + "|" + strVar2 + "|" + byVar3;
            return this.IF_WRITE(vString);
        }
        
        public int DailyCloseByNumber(Int16 nVar1, Int16 nVar2, String byVar3)
        {
            // Int16 values use default formatting with no culture passed, so 5 is sent as "5". The
            // type limits them to -32768..32767.
            String vString = "@DailyCloseByNumber|" + nVar1 + "|" + nVar2 + "|" + byVar3;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Two text fields follow the command in this order, first strVar1, then byVar2.
        /// </summary>
        public int GetDailyReport(String strVar1, String byVar2)
        {
            String vString = "@GetDailyReport|" + strVar1 + "|" + byVar2;
            return this.IF_WRITE(vString);
        }
        
        public int GetWorkingMemory()
        {
            String vString = "@GetWorkingMemory";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Sent bare, like the other argumentless commands. SendFirstIVA and NextIVATransmission
        /// differ only in the command name.
        /// </summary>
        public int SendFirstIVA()
        {
            String vString = "@SendFirstIVA";
            return this.IF_WRITE(vString);
        }
        
        public int NextIVATransmission()
        {
            String vString = "@NextIVATransmission";
            return this.IF_WRITE(vString);
        }
        
        public int OpenFiscalReceipt(String byVar1, String byVar2)
        {
            String vString = "@OpenFiscalReceipt|" + byVar1 + "|" + byVar2;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// The text field comes first and the second field after it; long text is not split or
        /// trimmed here.
        /// </summary>
        public int PrintFiscalText(String strVar1, String byVar2)
        {
            String vString = "@PrintFiscalText|" + strVar1 + "|" + byVar2;
            return this.IF_WRITE(vString);
        }
        
        public int PrintLineItem(String strVar1, Double dblVar2, Double dblVar3, String strVar4, String byVar5, String strVar6, String byVar7, String byVar8)
        {
            // Fields follow parameter order, with the two doubles in invariant form. For example,
            // ("Pan", 2, 1.5, ...) gives "@PrintLineItem|Pan|2|1.5|...". Whole values carry no
            // decimals (2.0 becomes "2"), and very small values switch to exponent form (0.00001
            // becomes "1E-05").
            String vString = "@PrintLineItem|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + dblVar3.ToString(CultureInfo.InvariantCulture) + "|" + strVar4 + "|" + byVar5 + "|" + strVar6 + "|" + byVar7 + "|" + byVar8;
            return this.IF_WRITE(vString);
        }
        
        public int PrintLineItem2(String strVar1, Double dblVar2, Double dblVar3, String strVar4, String byVar5, String strVar6, String byVar7, String byVar8)
        {
            // Same layout and formatting as PrintLineItem; only the command name differs.
            String vString = "@PrintLineItem2|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + dblVar3.ToString(CultureInfo.InvariantCulture) + "|" + strVar4 + "|" + byVar5 + "|" + strVar6 + "|" + byVar7 + "|" + byVar8;
            return this.IF_WRITE(vString);
        }
        
        public int LastItemDiscount(String strVar1, Double dblVar2, String byVar3, String byVar4, String byVar5)
        {
            // Same layout as GeneralDiscount. The amount is the only field formatted here; the
            // others pass through unchanged.
            String vString = "@LastItemDiscount|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + byVar3 + "|" + byVar4 + "|" + byVar5;
            return this.IF_WRITE(vString);
        }
        
        public int GeneralDiscount(String strVar1, Double dblVar2, String byVar3, String byVar4, String byVar5)
        {
            String vString = "@GeneralDiscount|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + byVar3 + "|" + byVar4 + "|" + byVar5;
            return this.IF_WRITE(vString);
        }
        
        public int ReturnRecharge(String strVar1, Double dblVar2, String strVar3, String byVar4, String strVar5, String byVar6, String byVar7, String byVar8)
        {
            // Eight fields, with only the second converted from a double. A null in any position
            // still leaves its separator, so the later fields keep their places.
            String vString = "@ReturnRecharge|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + strVar3 + "|" + byVar4 + "|" + strVar5 + "|" + byVar6 + "|" + byVar7 + "|" + byVar8;
            return this.IF_WRITE(vString);
        }
        
        public int ChargeNonRegisteredTax(Double dblVar1)
        {
            // The single amount field uses invariant formatting, so 0.5 is sent as "0.5".
            String vString = "@ChargeNonRegisteredTax|" + dblVar1.ToString(CultureInfo.InvariantCulture);
            return this.IF_WRITE(vString);
        }
        
        public int Perceptions(String strVar1, String strVar2, Double dblVar3)
        {
            // The amount comes last, after the two text fields.
            String vString = "@Perceptions|" + strVar1 + "|" + strVar2 + "|" + dblVar3.ToString(CultureInfo.InvariantCulture);
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Three fields, all strings copied unchanged, in parameter order.
        /// </summary>
        public int Subtotal(String byVar1, String strVar2, String byVar3)
        {
            String vString = "@Subtotal|" + byVar1 + "|" + strVar2 + "|" + byVar3;
            return this.IF_WRITE(vString);
        }
        
        public int TotalTender(String strVar1, Double dblVar2, String byVar3, String byVar4)
        {
            // The amount uses invariant formatting, so 100 is sent as "100" and 99.9 as "99.9".
            String vString = "@TotalTender|" + strVar1 + "|" + dblVar2.ToString(CultureInfo.InvariantCulture) + "|" + byVar3 + "|" + byVar4;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// CloseFiscalReceipt carries no arguments, so whatever the receipt contains has to be sent
        /// through earlier calls.
        /// </summary>
        public int CloseFiscalReceipt()
        {
            String vString = "@CloseFiscalReceipt";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Two separate argumentless commands, OpenNonFiscalReceipt and OpenNonFiscalSlip, each
        /// written bare.
        /// </summary>
        public int OpenNonFiscalReceipt()
        {
            String vString = "@OpenNonFiscalReceipt";
            return this.IF_WRITE(vString);
        }
        
        public int OpenNonFiscalSlip()
        {
            String vString = "@OpenNonFiscalSlip";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Same two-field layout as PrintFiscalText under a different command name.
        /// </summary>
        public int PrintNonFiscalText(String strVar1, String byVar2)
        {
            String vString = "@PrintNonFiscalText|" + strVar1 + "|" + byVar2;
            return this.IF_WRITE(vString);
        }
        
        public int CloseNonFiscalReceipt()
        {
            String vString = "@CloseNonFiscalReceipt";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Three string fields; strVar3 ends the line with no trailing separator.
        /// </summary>
        public int OpenDNFH(String byVar1, String byVar2, String strVar3)
        {
            String vString = "@OpenDNFH|" + byVar1 + "|" + byVar2 + "|" + strVar3;
            return this.IF_WRITE(vString);
        }
        
        public int CloseDNFH()
        {
            String vString = "@CloseDNFH";
            return this.IF_WRITE(vString);
        }
        
        public int DNFHFarmacias(Int16 nVar1)
        {
            String vString = "@DNFHFarmacias|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        public int DNFHReparto(Int16 nVar1)
        {
            String vString = "@DNFHReparto|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        public int SetVoucherData1(String strVar1, String strVar2, String byVar3, String strVar4, String strVar5, String byVar6, Int16 nVar7)
        {
            // The final field is an Int16 written as plain digits. The six fields before it pass
            // through as given.
            String vString = "@SetVoucherData1|" + strVar1 + "|" + strVar2 + "|" + byVar3 + "|" + strVar4 + "|" + strVar5 + "|" + byVar6 + "|" + nVar7;
            return this.IF_WRITE(vString);
        }
        
        public int SetVoucherData2(String strVar1, String strVar2, String strVar3, String strVar4, String byVar5, String byVar6, String strVar7, String strVar8, String strVar9, String strVar10)
        {
            // Ten text fields, all passed unchanged. Empty values still emit their separators, so
            // each later field stays at its position.
            String vString = "@SetVoucherData2|" + strVar1 + "|" + strVar2 + "|" + strVar3 + "|" + strVar4 + "|" + byVar5 + "|" + byVar6 + "|" + strVar7 + "|" + strVar8 + "|" + strVar9 + "|" + strVar10;
            return this.IF_WRITE(vString);
        }
        
        public int PrintVoucher(String byVar1)
        {
            String vString = "@PrintVoucher|" + byVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Sent bare. The command is written whatever state the printer is in, because nothing here
        /// tracks that state.
        /// </summary>
        public int Cancel()
        {
            String vString = "@Cancel";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Four string fields. The bar code data is the second field and is not validated or padded
        /// here.
        /// </summary>
        public int BarCode(String byVar1, String strVar2, String byVar3, String byVar4)
        {
            String vString = "@BarCode|" + byVar1 + "|" + strVar2 + "|" + byVar3 + "|" + byVar4;
            return this.IF_WRITE(vString);
        }
        
        public int FeedReceipt(Int16 nVar1)
        {
            String vString = "@FeedReceipt|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        public int FeedJournal(Int16 nVar1)
        {
            String vString = "@FeedJournal|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        public int FeedReceiptJournal(Int16 nVar1)
        {
            String vString = "@FeedReceiptJournal|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Date and time arrive as ready-made strings, so the caller sets their format; no DateTime
        /// conversion takes place in this class.
        /// </summary>
        public int SetDateTime(String strVar1, String strVar2)
        {
            String vString = "@SetDateTime|" + strVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }
        
        public int GetDateTime()
        {
            String vString = "@GetDateTime";
            return this.IF_WRITE(vString);
        }
        
        public int SetHeaderTrailer(Int16 nVar1, String strVar2)
        {
            // The Int16 is written before the text.
            String vString = "@SetHeaderTrailer|" + nVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }
        
        public int GetHeaderTrailer(Int16 nVar1)
        {
            String vString = "@GetHeaderTrailer|" + nVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Five fields in parameter order; empty strings keep their separators, so later fields
        /// stay in position.
        /// </summary>
        public int SetCustomerData(String strVar1, String strVar2, String byVar3, String byVar4, String strVar5)
        {
            String vString = "@SetCustomerData|" + strVar1 + "|" + strVar2 + "|" + byVar3 + "|" + byVar4 + "|" + strVar5;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Each Set command here takes a selector and a text value, and its matching Get sends only
        /// the selector, so the two must use the same first field.
        /// </summary>
        public int SetFantasyName(String byVar1, String strVar2)
        {
            String vString = "@SetFantasyName|" + byVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }
        
        public int GetFantasyName(String byVar1)
        {
            String vString = "@GetFantasyName|" + byVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Same layout as SetFantasyName: selector first, then the text.
        /// </summary>
        public int SetEmbarkNumber(String byVar1, String strVar2)
        {
            String vString = "@SetEmbarkNumber|" + byVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }
        
        public int GetEmbarkNumber(String byVar1)
        {
            String vString = "@GetEmbarkNumber|" + byVar1;
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Sent bare with no arguments.
        /// </summary>
        public int OpenDrawer()
        {
            String vString = "@OpenDrawer";
            return this.IF_WRITE(vString);
        }
        
        /// <summary>
        /// Two fields, first byVar1, then the text in strVar2, copied unchanged.
        /// </summary>
        public int WriteDisplay(String byVar1, String strVar2)
        {
            String vString = "@WriteDisplay|" + byVar1 + "|" + strVar2;
            return this.IF_WRITE(vString);
        }

        /// <summary>
        /// Sent bare; like every method here it returns IF_WRITE's result unchanged.
        /// </summary>
        public int Sincro()
        {
            String vString = "@Sincro";
            return this.IF_WRITE(vString);
        }
    }
}
