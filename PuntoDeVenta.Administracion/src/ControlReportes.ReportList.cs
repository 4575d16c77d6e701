/*
 * Builds the list of reports a user can pick for one module, binds that list to the ReportSelector
 * control and returns it. BuildReportItems belongs to the partial ControlReportes user control and
 * switches on a ReportKind value, aliased here as Modulos. Each case appends ReporteItem entries
 * whose reference and label both come from StringTable lookups. Some entries depend on
 * configuration flags held in Cache or on ShowAdvancedReports. Several cases also collapse
 * IncludeDetailsCheckBox, so building the list changes the control's UI state as a side effect.
 */
using System.Collections.Generic;
using Wpf.Library;
using System.Windows.Controls;
using ElleVex.Modelo;
using System.Windows;
using System.Windows.Threading;
using System.ServiceModel;
using Modulos = PuntoDeVenta.ReportKind;

namespace PuntoDeVenta
{
  public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
  {
    /// <summary>
    /// Produces the report list for modulo and makes it the selector's content in one step. Callers
    /// get back the very List instance that is now bound to ReportSelector.ItemsSource. Because
    /// List&lt;T&gt; raises no change notifications, adding or removing items on the returned list
    /// later does not update what the selector shows. A module whose case adds nothing yields a
    /// one-entry list holding only the leading entry.
    /// </summary>
    private List<ReporteItem> BuildReportItems(Modulos modulo)
    {
      // A fresh list on every call, so no entries carry over from the module shown before.
      var items = new List<ReporteItem>();
      // The leading entry is added before the switch, so it exists for every module and index 0 is
      // valid when the selector is reset below. Its reference is string.Empty, while every other
      // entry takes its reference from StringTable.
      items.Add(new ReporteItem { ReporteReferencia = string.Empty, Descripcion = StringTable.Get(-210879089) });

      // Each case appends entries in display order. Conditions are checked per entry, so a
      // disabled flag drops only that entry and the rest keep their relative order. Several
      // reference keys recur across cases, sometimes paired with a different description key, so
      // the same report can be listed under more than one module with different text.
      switch (modulo)
      {
        // Articulos has 19 unconditional entries, which with the leading one give 20 items. With
        // Repuestos, the advanced reports and FechaEntrega all on, the list reaches 23.
        case Modulos.Articulos:
          // This is the only entry placed ahead of the fixed ones, and only when
          // Cache.Configuraciones.Repuestos is true. When the flag is false, the second item is
          // the first unconditional entry instead.
          if (Cache.Configuraciones.Repuestos) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879070), Descripcion = StringTable.Get(-210879048) });
          // One StringTable key supplies both the reference and the description, so the stored
          // reference and the shown text are the same string.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210823180), Descripcion = StringTable.Get(-210823180) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879011), Descripcion = StringTable.Get(-210767106) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878978), Descripcion = StringTable.Get(-210878940) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878909), Descripcion = StringTable.Get(-210878877) });
          // This pair recurs unchanged further down the Usuarios case.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878840), Descripcion = StringTable.Get(-210878814) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878765), Descripcion = StringTable.Get(-210878744) });
          // This pair and the next are reused unchanged in the Usuarios case.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879288), Descripcion = StringTable.Get(-210879257) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878703), Descripcion = StringTable.Get(-210878669) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878609), Descripcion = StringTable.Get(-210878580) });
          // The pairs here and on the next two lines appear again in Combos and Usuarios. In
          // Usuarios the second of them keeps its reference but takes a different description key.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878539), Descripcion = StringTable.Get(-210878500) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880477), Descripcion = StringTable.Get(-210880441) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880390), Descripcion = StringTable.Get(-210880345) });
          // These two entries, and the advanced one after them, recur in Usuarios in the same
          // order.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880281), Descripcion = StringTable.Get(-210880255) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880215), Descripcion = StringTable.Get(-210880174) });
          // ShowAdvancedReports is called afresh for each gated entry rather than read once per
          // case.
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880129), Descripcion = StringTable.Get(-210880085) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880027), Descripcion = StringTable.Get(-210879994) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879948), Descripcion = StringTable.Get(-210879919) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879867), Descripcion = StringTable.Get(-210879834) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879792), Descripcion = StringTable.Get(-210879759) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879709), Descripcion = StringTable.Get(-210879675) });
          // The final entry is added only when FechaEntrega is configured, so it is always last
          // when present.
          if (Cache.Configuraciones.FechaEntrega) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879638), Descripcion = StringTable.Get(-210879610) });
          break;
        // Almacenes has 16 unconditional entries, which give 17 items with the leading one.
        // EsIndumentaria adds 2, advanced reports add 3 and UtilizarRFID adds 1, for at most 23.
        case Modulos.Almacenes:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879573), Descripcion = StringTable.Get(-210879553) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879520), Descripcion = StringTable.Get(-210879497) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881518), Descripcion = StringTable.Get(-210881494) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881453), Descripcion = StringTable.Get(-210881424) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881393), Descripcion = StringTable.Get(-210881355) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881310), Descripcion = StringTable.Get(-210881263) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881203), Descripcion = StringTable.Get(-210881163) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881114), Descripcion = StringTable.Get(-210881065) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881004), Descripcion = StringTable.Get(-210880964) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880914), Descripcion = StringTable.Get(-210880876) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880823), Descripcion = StringTable.Get(-210880783) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880734), Descripcion = StringTable.Get(-210880705) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880664), Descripcion = StringTable.Get(-210880637) });
          // These two entries depend on Cache.EsIndumentaria, which is read directly from Cache
          // rather than from Cache.Configuraciones like the other flags in this method.
          if (Cache.EsIndumentaria)
          {
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880604), Descripcion = StringTable.Get(-210880584) });
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880550), Descripcion = StringTable.Get(-210880524) });
          }
          if (ShowAdvancedReports())
          {
            // These advanced entries are, within this case, the only ones that set
            // VisibilityHidden to true. All other entries here leave it at its default.
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210882543), Descripcion = StringTable.Get(-210882521) });
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210882473), Descripcion = StringTable.Get(-210882439) });
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210882377), Descripcion = StringTable.Get(-210882346) });
          }
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882308), Descripcion = StringTable.Get(-210882285) });
          // The RFID entry sits between two unconditional entries. Turning UtilizarRFID off
          // therefore moves the later entries up by one position.
          if (Cache.Configuraciones.UtilizarRFID) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882262), Descripcion = StringTable.Get(-210882246) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882202), Descripcion = StringTable.Get(-210882179) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882137), Descripcion = StringTable.Get(-210882119) });
          // Collapses the details checkbox for this module. Nothing in this method sets it back to
          // Visible, so for modules whose case leaves it alone, such as Articulos, the checkbox
          // keeps whatever visibility it had before the call.
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // Coleccion has ten fixed entries, eleven items in all, and none of them depend on
        // configuration.
        case Modulos.Coleccion:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882086), Descripcion = StringTable.Get(-210882069) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210882044), Descripcion = StringTable.Get(-210882016) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881977), Descripcion = StringTable.Get(-210881959) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881933), Descripcion = StringTable.Get(-210881911) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881887), Descripcion = StringTable.Get(-210881861) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881833), Descripcion = StringTable.Get(-210881807) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881783), Descripcion = StringTable.Get(-210881758) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881735), Descripcion = StringTable.Get(-210881713) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881668), Descripcion = StringTable.Get(-210881645) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881629), Descripcion = StringTable.Get(-210881615) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // ComprasPuntosDeVenta has 7 fixed entries, giving 8 items. Advanced reports add one entry
        // between the fifth and sixth fixed entries and two more at the end, for 11.
        case Modulos.ComprasPuntosDeVenta:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881584), Descripcion = StringTable.Get(-210881561) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891756), Descripcion = StringTable.Get(-210891719) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891664), Descripcion = StringTable.Get(-210891630) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891579), Descripcion = StringTable.Get(-210891543) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891477), Descripcion = StringTable.Get(-210891453) });
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891416), Descripcion = StringTable.Get(-210891389) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891339), Descripcion = StringTable.Get(-210891314) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891280), Descripcion = StringTable.Get(-210891249) });
          // This is a second, separate advanced check in the same case, and its pair lands after
          // the last fixed entry.
          if (ShowAdvancedReports())
          {
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891215), Descripcion = StringTable.Get(-210891187) });
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891140), Descripcion = StringTable.Get(-210891106) });
          }
          break;
        // Clientes has six fixed entries, giving seven items. The first entry uses a single key
        // for both reference and description.
        case Modulos.Clientes:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210813395), Descripcion = StringTable.Get(-210813395) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891059), Descripcion = StringTable.Get(-210891039) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891014), Descripcion = StringTable.Get(-210890993) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210890957), Descripcion = StringTable.Get(-210890931) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210890882), Descripcion = StringTable.Get(-210890852) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210890816), Descripcion = StringTable.Get(-210890794) });
          break;
        // Combos has fifteen fixed entries, giving sixteen items. Its reference keys overlap with
        // Articulos, Almacenes, Obras and Usuarios, and the fourth entry reuses an Almacenes
        // reference key with a different description key.
        case Modulos.Combos:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210816752), Descripcion = StringTable.Get(-210890758) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892777), Descripcion = StringTable.Get(-210892754) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892726), Descripcion = StringTable.Get(-210892702) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881004), Descripcion = StringTable.Get(-210892664) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892615), Descripcion = StringTable.Get(-210892572) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878539), Descripcion = StringTable.Get(-210878500) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880477), Descripcion = StringTable.Get(-210880441) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880390), Descripcion = StringTable.Get(-210880345) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892513), Descripcion = StringTable.Get(-210892490) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881393), Descripcion = StringTable.Get(-210881355) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881310), Descripcion = StringTable.Get(-210881263) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892438), Descripcion = StringTable.Get(-210892401) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892369), Descripcion = StringTable.Get(-210892325) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892285), Descripcion = StringTable.Get(-210892251) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892214), Descripcion = StringTable.Get(-210892186) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // Cuentas has six fixed entries, giving seven items. When the advanced entry is present it
        // becomes the third item, right after the first fixed entry, for eight.
        case Modulos.Cuentas:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892153), Descripcion = StringTable.Get(-210892133) });
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892097), Descripcion = StringTable.Get(-210892074) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892025), Descripcion = StringTable.Get(-210891996) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891947), Descripcion = StringTable.Get(-210891915) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891887), Descripcion = StringTable.Get(-210891857) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891829), Descripcion = StringTable.Get(-210891804) });
          // This reference key is shared with Usuarios, where it is paired with a different
          // description key.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891778), Descripcion = StringTable.Get(-210893805) });
          break;
        // Obras has five fixed entries, giving six items. Its first entry is the same pair Combos
        // lists.
        case Modulos.Obras:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892513), Descripcion = StringTable.Get(-210892490) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893758), Descripcion = StringTable.Get(-210893719) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893669), Descripcion = StringTable.Get(-210893648) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893609), Descripcion = StringTable.Get(-210893584) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893538), Descripcion = StringTable.Get(-210893509) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // EncuestasServiciosPostVenta has seven fixed entries, giving eight items. This case
        // leaves the details checkbox untouched.
        case Modulos.EncuestasServiciosPostVenta:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893463), Descripcion = StringTable.Get(-210893436) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893412), Descripcion = StringTable.Get(-210893384) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893348), Descripcion = StringTable.Get(-210893310) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893274), Descripcion = StringTable.Get(-210893235) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893187), Descripcion = StringTable.Get(-210893169) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893131), Descripcion = StringTable.Get(-210893110) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893073), Descripcion = StringTable.Get(-210893052) });
          break;
        // OpcionesDeConfiguracion has four fixed entries, giving five items, and leaves the
        // checkbox untouched.
        case Modulos.OpcionesDeConfiguracion:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893030), Descripcion = StringTable.Get(-210893011) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892979), Descripcion = StringTable.Get(-210892959) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892915), Descripcion = StringTable.Get(-210892886) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892842), Descripcion = StringTable.Get(-210892803) });
          break;
        // A single report gives a two-item list, the leading entry plus this one. Proveedores and
        // Ventas follow the same shape.
        case Modulos.ProduccionIndustrial:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210885839), Descripcion = StringTable.Get(-210894807) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        case Modulos.Proveedores:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894784), Descripcion = StringTable.Get(-210894765) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // ServiciosPostVenta has four fixed entries, giving five items. The two advanced entries
        // go right after the first fixed one, making seven.
        case Modulos.ServiciosPostVenta:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894737), Descripcion = StringTable.Get(-210894702) });
          if (ShowAdvancedReports())
          {
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894663), Descripcion = StringTable.Get(-210894643) });
            items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894608), Descripcion = StringTable.Get(-210894587) });
          }
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894552), Descripcion = StringTable.Get(-210894521) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894484), Descripcion = StringTable.Get(-210894457) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894423), Descripcion = StringTable.Get(-210894396) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // Usuarios is the longest case: 38 fixed entries give 39 items, and with advanced reports
        // on, seven more make 46. Most of its pairs are taken from other modules' cases, some with
        // the reference kept and the description key changed.
        case Modulos.Usuarios:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894364), Descripcion = StringTable.Get(-210894364) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894351), Descripcion = StringTable.Get(-210894330) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210894306), Descripcion = StringTable.Get(-210894284) });
          // As in Almacenes, the three advanced entries here set VisibilityHidden to true.
          if (ShowAdvancedReports())
          {
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210894246), Descripcion = StringTable.Get(-210894223) });
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210894187), Descripcion = StringTable.Get(-210894153) });
            items.Add(new ReporteItem { VisibilityHidden = true, ReporteReferencia = StringTable.Get(-210894111), Descripcion = StringTable.Get(-210894080) });
          }
          // This entry uses a reference key from ComprasPuntosDeVenta with its own description
          // key. The next line does the same with an Articulos reference.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210881584), Descripcion = StringTable.Get(-210894041) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878765), Descripcion = StringTable.Get(-210893997) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879288), Descripcion = StringTable.Get(-210879257) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878703), Descripcion = StringTable.Get(-210878669) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210893957), Descripcion = StringTable.Get(-210893919) });
          // This entry and the advanced one after it mirror the start of Cuentas. The description
          // key here differs from the one Cuentas uses, while the advanced entry is identical.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892153), Descripcion = StringTable.Get(-210893865) });
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892097), Descripcion = StringTable.Get(-210892074) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891778), Descripcion = StringTable.Get(-210887673) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892025), Descripcion = StringTable.Get(-210887614) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887552), Descripcion = StringTable.Get(-210887531) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887482), Descripcion = StringTable.Get(-210887452) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887390), Descripcion = StringTable.Get(-210887363) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887304), Descripcion = StringTable.Get(-210887285) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887237), Descripcion = StringTable.Get(-210887216) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887182), Descripcion = StringTable.Get(-210887153) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887119), Descripcion = StringTable.Get(-210887100) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210887069), Descripcion = StringTable.Get(-210887039) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210886985), Descripcion = StringTable.Get(-210886947) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878539), Descripcion = StringTable.Get(-210878500) });
          // This reference is shared with Articulos and Combos but has a description key of its
          // own.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880477), Descripcion = StringTable.Get(-210886893) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880390), Descripcion = StringTable.Get(-210880345) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210886843), Descripcion = StringTable.Get(-210886812) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210886749), Descripcion = StringTable.Get(-210886721) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210878840), Descripcion = StringTable.Get(-210878814) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210886660), Descripcion = StringTable.Get(-210888687) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888654), Descripcion = StringTable.Get(-210888632) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880281), Descripcion = StringTable.Get(-210880255) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880215), Descripcion = StringTable.Get(-210880174) });
          // Each single advanced entry in this case, here and below, makes its own
          // ShowAdvancedReports call.
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880129), Descripcion = StringTable.Get(-210880085) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888599), Descripcion = StringTable.Get(-210888571) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210880027), Descripcion = StringTable.Get(-210879994) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888538), Descripcion = StringTable.Get(-210888506) });
          // This pair and the advanced one after it are taken unchanged from ComprasPuntosDeVenta.
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891477), Descripcion = StringTable.Get(-210891453) });
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210891416), Descripcion = StringTable.Get(-210891389) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888456), Descripcion = StringTable.Get(-210888439) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888403), Descripcion = StringTable.Get(-210888375) });
          if (ShowAdvancedReports()) items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888341), Descripcion = StringTable.Get(-210888321) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210892285), Descripcion = StringTable.Get(-210892251) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210879709), Descripcion = StringTable.Get(-210879675) });
          break;
        // FinanzasPersonales has five fixed entries, giving six items. Its last entry uses one key
        // for both fields.
        case Modulos.FinanzasPersonales:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888272), Descripcion = StringTable.Get(-210888256) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888239), Descripcion = StringTable.Get(-210888220) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888195), Descripcion = StringTable.Get(-210888175) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888141), Descripcion = StringTable.Get(-210888124) });
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210802266), Descripcion = StringTable.Get(-210802266) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // Ventas has one report, giving two items.
        case Modulos.Ventas:
          items.Add(new ReporteItem { ReporteReferencia = StringTable.Get(-210888106), Descripcion = StringTable.Get(-210888081) });
          IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
          break;
        // Ninguno adds nothing, leaving only the leading entry. An enum value not named by any
        // case ends up the same way, because there is no default branch.
        case Modulos.Ninguno:
          break;
      }

      // Clearing ItemsSource first detaches the previous list and its selection before the new
      // list is bound.
      ReportSelector.ItemsSource = null;
      ReportSelector.ItemsSource = items;
      // Selects the leading entry. Index 0 always exists because of the entry added before the
      // switch, so this stays in range even for Ninguno.
      ReportSelector.SelectedIndex = 0;

      // Returns the bound list itself, not a copy.
      return items;
    }
  }
}
