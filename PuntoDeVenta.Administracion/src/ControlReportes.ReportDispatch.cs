/*
 * Turns the report key held in pendingReport into one DataTable and hands it to ShowReport.
 * BuildReport first stores its details argument in showDetails, then a switch on pendingReport
 * picks a builder method and the pair of string lists that go with that key, wraps the table in a
 * fresh DataSet and calls ShowReport once. Many builders are null-checked, and a null table makes
 * the method return at once with nothing shown. A run that does not return early then records the
 * current time through OrquestadorParametros, and any failure there is logged and swallowed.
 */
using BaseLibrary;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Wpf.Library;
namespace PuntoDeVenta
{
    public sealed partial class ControlReportes : UserControl, IComponentConnector, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Runs one report end to end. pendingReport must already hold the key before this is
        /// called, because the method takes no key argument. A key that no case matches builds
        /// nothing and never reaches ShowReport, yet it still falls through to the timestamp save
        /// after the switch. Exceptions thrown by a builder or by ShowReport are not caught in this
        /// method, so they leave it before that save runs.
        /// </summary>
        private void BuildReport(bool details)
        {
            // Each run gets a new DataSet, so tables from an earlier report never carry over, and
            // each case adds exactly one table to it. DataTableCollection.Add throws if the table
            // already belongs to another DataSet, so a builder has to hand back a table that is
            // not attached anywhere else.
            var dataSet = new DataSet();
            // This is written before the switch runs, so any builder or ShowReport code that reads
            // showDetails during this call sees the value passed in now rather than the one from
            // the previous run.
            this.showDetails = details;
            // Cases match on exact, case-sensitive string equality and there is no default branch.
            // Each case makes one ShowReport call. Its second and third arguments are either new
            // string lists or null, and they are fixed per key except in the few cases noted
            // below.
            switch (this.pendingReport)
            {
                // Keys j60 to j63 share BuildSalesDetailReport and pass identical ShowReport
                // lists. They differ only in the three boolean arguments: (false,false,true) here,
                // then (false,true,false), (true,true,false) and (false,false,false).
                case "j60":
                {
                    // From here through j123, the builder's result goes straight into Tables.Add
                    // with no null check. DataTableCollection.Add throws ArgumentNullException on
                    // null, so these keys need their builders to return a table every time.
                    dataSet.Tables.Add(this.BuildSalesDetailReport(false, false, true));
                    // The two lists are built fresh at each call, with two keys in the first and
                    // three in the second. If ShowReport changes them, no other case or later run
                    // is affected.
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string>
                {
                    "j238",
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j61":
                {
                    // This is the same builder as j60, with the second flag set instead of the
                    // third.
                    dataSet.Tables.Add(this.BuildSalesDetailReport(false, true, false));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string>
                {
                    "j238",
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j62":
                {
                    // The first two flags are true and the third is false. The lists match j60
                    // exactly.
                    dataSet.Tables.Add(this.BuildSalesDetailReport(true, true, false));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string>
                {
                    "j238",
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j63":
                {
                    // All three flags are false. Apart from that, this branch matches j60 word for
                    // word.
                    dataSet.Tables.Add(this.BuildSalesDetailReport(false, false, false));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string>
                {
                    "j238",
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j64":
                {
                    // BuildUnitsSoldReport takes no flags, and both lists passed with it hold a
                    // single key.
                    dataSet.Tables.Add(this.BuildUnitsSoldReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j3b" });
                    break;
                }
                case "j65":
                {
                    dataSet.Tables.Add(this.BuildBranchSalesReport());
                    // The first list uses "j171" instead of the "j248" used by the sales cases
                    // above. The second list also holds one key.
                    this.ShowReport(dataSet, new List<string> { "j171" }, new List<string> { "j196" });
                    break;
                }
                case "j66":
                {
                    // Single-key lists again. "j249" also appears as the second list of j67 and
                    // j69, which build their tables from different methods.
                    dataSet.Tables.Add(this.BuildProfitByProductReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j249" });
                    break;
                }
                case "j67":
                {
                    dataSet.Tables.Add(this.BuildProfitByProviderReport());
                    // The first argument is null here, so ShowReport gets no first list for this
                    // key, only the one-entry second list.
                    this.ShowReport(dataSet, null, new List<string> { "j249" });
                    break;
                }
                case "j68":
                {
                    // This has the same shape as j67: a null first list and a one-key second list,
                    // here "j252".
                    dataSet.Tables.Add(this.SupplierCreditNotesReport());
                    this.ShowReport(dataSet, null, new List<string> { "j252" });
                    break;
                }
                case "j69":
                {
                    dataSet.Tables.Add(this.BuildProfitByCategoryReport());
                    this.ShowReport(dataSet, null, new List<string> { "j249" });
                    break;
                }
                case "j70":
                {
                    dataSet.Tables.Add(this.BuildRankingByProductReport());
                    // Both lists are null. Every key whose ShowReport call carries no extra keys
                    // uses this form.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j71":
                {
                    dataSet.Tables.Add(this.BuildCategoryProductsReport());
                    // The first list has three keys and the second argument is null, the reverse
                    // of the j67 pattern.
                    this.ShowReport(dataSet, new List<string>
                {
                    "j158",
                    "j179",
                    "j161"
                }, null);
                    break;
                }
                case "j72":
                {
                    dataSet.Tables.Add(this.BuildProductListReport());
                    // Both lists are null, as in j70.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j73":
                {
                    dataSet.Tables.Add(this.BuildDeliveryScheduleReport());
                    // Both lists are null again.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j74":
                {
                    // Keys j74, j75 and j76 each use their own stock builder but share the second
                    // list { "j143" }. The first list grows from two keys to three, and j76 uses
                    // "j158" where the other two use "j161".
                    dataSet.Tables.Add(this.BuildStockByProductTable());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string> { "j143" });
                    break;
                }
                case "j75":
                {
                    dataSet.Tables.Add(this.BuildStockBySeasonTable());
                    // This matches j74 with "j179" appended to the first list.
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161",
                    "j179"
                }, new List<string> { "j143" });
                    break;
                }
                case "j76":
                {
                    dataSet.Tables.Add(this.BuildStockByYearTable());
                    // The first list here is "j248", "j158", "j179". The same triple appears in
                    // j159, j160 and j201.
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j158",
                    "j179"
                }, new List<string> { "j143" });
                    break;
                }
                case "j77":
                {
                    dataSet.Tables.Add(this.BuildStockBySupplierReport());
                    // This is the only stock case with a three-key second list. It mixes "j143"
                    // with "j209" and "j252".
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string>
                {
                    "j143",
                    "j209",
                    "j252"
                });
                    break;
                }
                case "j78":
                {
                    dataSet.Tables.Add(this.BuildStockBySizeColorReport());
                    // The middle entry of the first list is not a literal. GetTalleColumnName is
                    // called while the list initializer runs, after BuildStockBySizeColorReport
                    // has returned, so its value is read once the table already exists.
                    this.ShowReport(dataSet, new List<string>
                {
                    "j210",
                    this.GetTalleColumnName(),
                    "j1a9"
                }, new List<string> { "j143" });
                    break;
                }
                case "j79":
                {
                    dataSet.Tables.Add(this.BuildProductListTable());
                    // This has the same pair shape as j74 but with a single-key first list.
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j143" });
                    break;
                }
                case "j80":
                {
                    dataSet.Tables.Add(this.BuildStockTable());
                    // Only a first list is passed, and the second is null.
                    this.ShowReport(dataSet, new List<string> { "j24a" }, null);
                    break;
                }
                case "j81":
                {
                    dataSet.Tables.Add(this.BuildZeroStockReport());
                    // Both lists are null.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j82":
                {
                    dataSet.Tables.Add(this.BuildStockOnDateReport());
                    // The lists match j79, although the table comes from a different builder.
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j143" });
                    break;
                }
                case "j83":
                {
                    dataSet.Tables.Add(this.BuildTransferenciasReport());
                    // The second list holds the same two keys as in j60 but in reverse order,
                    // "j3b" before "j238".
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j3b",
                    "j238"
                });
                    break;
                }
                case "j84":
                {
                    dataSet.Tables.Add(this.BuildRfidStockByCategoryTable());
                    // This is the only case whose second list pairs "j143" with "j264".
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string>
                {
                    "j143",
                    "j264"
                });
                    break;
                }
                case "j85":
                {
                    dataSet.Tables.Add(this.BuildRfidStockTable());
                    // The second list uses "j265" and "j266", which appear in no other case.
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j265",
                    "j266"
                });
                    break;
                }
                case "j86":
                {
                    dataSet.Tables.Add(this.BuildSizeMatrixTable());
                    // Both lists are null for the two matrix and filtered-stock builders, j86 and
                    // j87.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j87":
                {
                    dataSet.Tables.Add(this.BuildFilteredStockTable());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j88":
                {
                    // Keys j88 through j98 all pass the pair { "j248" } and { "j237" }, and only
                    // the builder changes. j99 keeps "j237" but swaps the first list for { "j171"
                    // }.
                    dataSet.Tables.Add(this.BuildCashExpenseTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j89":
                {
                    // This follows the j88 pattern.
                    dataSet.Tables.Add(this.BuildCashOutflowDetailTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j90":
                {
                    // This follows the j88 pattern.
                    dataSet.Tables.Add(this.BuildSupplierPaymentsTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j91":
                {
                    // This follows the j88 pattern.
                    dataSet.Tables.Add(this.BuildCashIncomeTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j92":
                {
                    // j92 to j95 are four check builders that all use the j88 list pair.
                    dataSet.Tables.Add(this.BuildReceivedChecksTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j93":
                {
                    dataSet.Tables.Add(this.BuildIssuedChecksTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j94":
                {
                    dataSet.Tables.Add(this.BuildChecksPaidTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j95":
                {
                    dataSet.Tables.Add(this.BuildChecksCollectedTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j96":
                {
                    // This follows the j88 pattern.
                    dataSet.Tables.Add(this.BuildCollectionsTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j97":
                {
                    dataSet.Tables.Add(this.BuildInvoicePaymentsTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j98":
                {
                    // This is the last key that uses the exact j88 pair.
                    dataSet.Tables.Add(this.BuildSellerSalesTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j99":
                {
                    dataSet.Tables.Add(this.BuildBranchSellerSalesTable());
                    // The list shape matches j98, with "j171" in place of "j248" in the first
                    // list.
                    this.ShowReport(dataSet, new List<string> { "j171" }, new List<string> { "j237" });
                    break;
                }
                case "j100":
                {
                    dataSet.Tables.Add(this.BuildSellerObjectiveTable());
                    // The second list uses "j145" instead of "j237".
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j145" });
                    break;
                }
                case "j101":
                {
                    // j101 and j102 call the same builder with false and true and pass identical
                    // lists. j103 and j104 repeat that pattern with BuildBranchCommissionTable and
                    // "j171" in place of "j248".
                    dataSet.Tables.Add(this.BuildSellerCommissionTable(false));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j5b"
                }, new List<string>
                {
                    "j145",
                    "j37"
                });
                    break;
                }
                case "j102":
                {
                    // This is the true-flag variant of j101. Its lists are identical to j101's.
                    dataSet.Tables.Add(this.BuildSellerCommissionTable(true));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j5b"
                }, new List<string>
                {
                    "j145",
                    "j37"
                });
                    break;
                }
                case "j103":
                {
                    // This is the branch-based counterpart of j101, with the false flag.
                    dataSet.Tables.Add(this.BuildBranchCommissionTable(false));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j171",
                    "j5b"
                }, new List<string>
                {
                    "j145",
                    "j37"
                });
                    break;
                }
                case "j104":
                {
                    // This is the branch-based counterpart of j102, with the true flag.
                    dataSet.Tables.Add(this.BuildBranchCommissionTable(true));
                    this.ShowReport(dataSet, new List<string>
                {
                    "j171",
                    "j5b"
                }, new List<string>
                {
                    "j145",
                    "j37"
                });
                    break;
                }
                case "j105":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.BuildCashByUserTable());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j106":
                {
                    // j106 and j107 build the same table through BuildCashClosuresTable and pass
                    // the same five-key second list. The only difference is the order of "j152"
                    // and "j171" in the first list.
                    dataSet.Tables.Add(this.BuildCashClosuresTable());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j152",
                    "j171"
                }, new List<string>
                {
                    "j15c",
                    "j141",
                    "j138",
                    "j223",
                    "j252"
                });
                    break;
                }
                case "j107":
                {
                    // This is the same builder and second list as j106, with "j171" and "j152"
                    // swapped.
                    dataSet.Tables.Add(this.BuildCashClosuresTable());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j171",
                    "j152"
                }, new List<string>
                {
                    "j15c",
                    "j141",
                    "j138",
                    "j223",
                    "j252"
                });
                    break;
                }
                case "j108":
                {
                    // The five-key second list matches j106, but the first list has only "j248".
                    dataSet.Tables.Add(this.BuildCashDifferenceTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j15c",
                    "j141",
                    "j138",
                    "j223",
                    "j252"
                });
                    break;
                }
                case "j109":
                {
                    dataSet.Tables.Add(this.BuildSmallCashMovementsTable());
                    // Both lists are null for j109 and j110.
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j110":
                {
                    dataSet.Tables.Add(this.BuildCashMovementDetailTable());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j111":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.ClientAccountReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j112":
                {
                    // This is the only first list that pairs "j142" with "j148". The second list
                    // matches j154.
                    dataSet.Tables.Add(this.BuildClientSalesTable());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j142",
                    "j148"
                }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j113":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.SupplierAccountReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j114":
                {
                    // This has the same second list as j112 and a single-key first list.
                    dataSet.Tables.Add(this.SupplierReturnsReport());
                    this.ShowReport(dataSet, new List<string> { "j24a" }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j115":
                {
                    // This extends j114's first list with "j121".
                    dataSet.Tables.Add(this.SupplierDeliveryNotesReturnsReport());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j24a",
                    "j121"
                }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j116":
                {
                    // This follows the j88 list pair.
                    dataSet.Tables.Add(this.CardCollectionsReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j117":
                {
                    // The second list has three keys, with "j267" between "j237" and "j252".
                    dataSet.Tables.Add(this.ReceivablesReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j237",
                    "j267",
                    "j252"
                });
                    break;
                }
                case "j118":
                {
                    // This follows the j88 list pair.
                    dataSet.Tables.Add(this.CardCommissionsReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j119":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.PurchaseInvoicesReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j120":
                {
                    // This follows the j88 list pair.
                    dataSet.Tables.Add(this.PurchaseInvoiceTotalsReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j121":
                {
                    // This has the same layout as j117, with "j268" in the middle of the second
                    // list.
                    dataSet.Tables.Add(this.PurchaseInvoiceTypesReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j237",
                    "j268",
                    "j252"
                });
                    break;
                }
                case "j122":
                {
                    // The first list pairs "j248" with "j202", which j126 and j127 also use.
                    dataSet.Tables.Add(this.PurchaseInvoiceDetailsReport());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j202"
                }, new List<string> { "j237" });
                    break;
                }
                case "j123":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.PurchaseInvoiceTaxReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j124":
                {
                    // From j124 onward, most builders are checked for null. A null result returns
                    // from BuildReport straight away, so nothing is added, ShowReport is not
                    // called, and the timestamp save after the switch is skipped too.
                    var table = this.SalesCreditNotesReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j125":
                {
                    // This uses the same null guard and the same j88 list pair as j124.
                    var table = this.BuildInvoiceDetailReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j237" });
                    break;
                }
                case "j126":
                {
                    // This is the parameterless overload of BuildSalesDetailReport, separate from
                    // the three-flag form used by j60 to j63, and it has no null guard.
                    dataSet.Tables.Add(this.BuildSalesDetailReport());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j202"
                }, new List<string>
                {
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j127":
                {
                    // The lists are identical to j126, and only the builder differs.
                    dataSet.Tables.Add(this.BuildSalesDetailNetReport());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j202"
                }, new List<string>
                {
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j128":
                {
                    dataSet.Tables.Add(this.BuildAverageTicketReport());
                    // The first list is null and the second holds one key.
                    this.ShowReport(dataSet, null, new List<string> { "j3b" });
                    break;
                }
                case "j129":
                {
                    // j129 and j130 use different builders but the same list pair.
                    dataSet.Tables.Add(this.BuildCreditNotesByClientReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j252" });
                    break;
                }
                case "j130":
                {
                    dataSet.Tables.Add(this.BuildCreditNotesByUserReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j252" });
                    break;
                }
                case "j131":
                {
                    // If the grouped builder returns null, the method returns early and no report
                    // is shown.
                    var table = this.BuildGroupedSalesTable();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j132":
                {
                    // The second list pairs "j209" and "j247" with "j252".
                    var table = this.BuildDetailedSalesCostReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j209",
                    "j247",
                    "j252"
                });
                    break;
                }
                case "j133":
                {
                    // j133 and j134 differ only in the flag passed to BuildSalesTable. Both pass
                    // null lists, and both return early on null.
                    var table = this.BuildSalesTable(false);
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j134":
                {
                    var table = this.BuildSalesTable(true);
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j135":
                {
                    // The second list pairs "j145" with "j249".
                    var table = this.BuildProductProfitTable();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string>
                {
                    "j145",
                    "j249"
                });
                    break;
                }
                case "j136":
                {
                    // The second list pairs "j3b" with "j25f". The first list matches j135.
                    var table = this.BuildSalesCostTable();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string>
                {
                    "j3b",
                    "j25f"
                });
                    break;
                }
                case "j137":
                {
                    // j137, j138 and j139 all end their first list with "j257" and "j256". j138
                    // inserts "j171" after "j248".
                    var table = this.BuildFacturasTarjetaReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j257",
                    "j256"
                }, new List<string>
                {
                    "j25b",
                    "j259"
                });
                    break;
                }
                case "j138":
                {
                    // This is the j137 layout with "j171" added to the first list.
                    var table = this.BuildVentasTarjetaSucursalesReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j171",
                    "j257",
                    "j256"
                }, new List<string>
                {
                    "j25b",
                    "j259"
                });
                    break;
                }
                case "j139":
                {
                    // This has the same first list as j137, but the second list uses "j269" and
                    // "j246".
                    var table = this.BuildFacturasTarjetaEReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j257",
                    "j256"
                }, new List<string>
                {
                    "j269",
                    "j246"
                });
                    break;
                }
                case "j140":
                {
                    // Both lists are null, but the null guard still applies.
                    var table = this.BuildVentasTarjetaDetalladoReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j141":
                {
                    // j141 and j142 share the list pair { "j248" } and { "j252", "j259" }.
                    var table = this.BuildTarjetaTotalesReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j252",
                    "j259"
                });
                    break;
                }
                case "j142":
                {
                    var table = this.BuildTarjetaResumenReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j252",
                    "j259"
                });
                    break;
                }
                case "j143":
                {
                    // The second list has three keys, ending in "j252".
                    var table = this.BuildCtaCteReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j168",
                    "j24f",
                    "j252"
                });
                    break;
                }
                case "j144":
                {
                    // This has single-key lists on both sides.
                    var table = this.BuildTarjetaCuotasReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j252" });
                    break;
                }
                case "j145":
                {
                    // The date-range cases read the range through GetFechaDesde and GetFechaHasta
                    // at the moment of the call. C# evaluates arguments left to right, so the
                    // start date is fetched before the end date.
                    var table = this.LoadVentasPeriodo(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j148"
                }, new List<string> { "j237" });
                    break;
                }
                case "j146":
                {
                    // This has the same range and first list as j145, with "j3b" added before
                    // "j237" in the second list.
                    var table = this.LoadVentasPeriodoDetalle(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j148"
                }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j147":
                {
                    // The table comes from the same date range as the other period cases.
                    var table = this.BuildSalesByDateTable(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    // The third argument for j147 is not fixed. It holds the NombreSucursal of
                    // each branch returned by ObtenerSucursales, in the order the collection
                    // yields them, and the lookup runs after the table is built. With branches
                    // named A and B the list is { A, B }. With none it is an empty list, not null.
                    var sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
                    var branchNames = new List<string>();
                    foreach (var sucursal in sucursales)
                    {
                        branchNames.Add(sucursal.NombreSucursal);
                    }
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j148"
                }, branchNames);
                    break;
                }
                case "j148":
                {
                    var table = this.BuildSummarizedSalesTable(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    // Only a first list is passed, with the second left null.
                    this.ShowReport(dataSet, new List<string> { "j148" }, null);
                    break;
                }
                case "j149":
                {
                    // Both lists are null, but the null guard still applies.
                    var table = this.BuildSalesByProductUnitsTable(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j150":
                {
                    // The lists match j145, and only the loader differs.
                    var table = this.LoadVentasPeriodoResumen(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j148"
                }, new List<string> { "j237" });
                    break;
                }
                // Two case labels share this body and the same table loader.
                case "j151":
                case "j151b":
                {
                    var table = this.LoadVentasPeriodoAgrupadas(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    // The first list is chosen by a substring test on pendingReport. If the key
                    // contains "j1b1", the four-key list is used, with "j148" inserted after
                    // "j248". Otherwise the three-key list "j248", "j5b", "j161" is passed.
                    var collection = (!this.pendingReport.Contains("j1b1")) ? new List<string>
                {
                    "j248",
                    "j5b",
                    "j161"
                } : new List<string>
                {
                    "j248",
                    "j148",
                    "j5b",
                    "j161"
                };
                    // The second list is the same whichever first list was chosen.
                    this.ShowReport(dataSet, collection, new List<string>
                {
                    "j1b7",
                    "j237"
                });
                    break;
                }
                case "j152":
                {
                    // The first list pairs "j248" with "j161", and the second list matches j145.
                    var table = this.LoadVentasPeriodoProducto(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string> { "j237" });
                    break;
                }
                case "j153":
                {
                    // This is the only first list that pairs "j248" with "j1af" in a date-range
                    // case.
                    var table = this.LoadVentasPorListaPrecios(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j1af"
                }, new List<string> { "j237" });
                    break;
                }
                case "j154":
                {
                    // The second list matches j112. The first list holds only "j248".
                    var table = this.LoadVentasPorProducto(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j155":
                {
                    // This matches j154 with "j209" inserted into the second list.
                    var table = this.LoadVentasPorProductoTemporada(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j3b",
                    "j209",
                    "j237"
                });
                    break;
                }
                case "j156":
                {
                    // The second list is "j1b7" alone.
                    var table = this.LoadUnidadesVendidas(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j1b7" });
                    break;
                }
                case "j157":
                {
                    // The lists match j156, with "j161" added to the first list.
                    var table = this.BuildSalesByProductReport(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string> { "j1b7" });
                    break;
                }
                case "j158":
                {
                    // The second list pairs "j1b7" with "j252".
                    var table = this.LoadRankingCategorias(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j1b7",
                    "j252"
                });
                    break;
                }
                case "j159":
                {
                    // This uses the same three-key first list as j76, paired with "j237".
                    var table = this.LoadVentasPorAnioTemporada(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j158",
                    "j179"
                }, new List<string> { "j237" });
                    break;
                }
                case "j160":
                {
                    // The first list matches j159, and the second list uses "j1b7" instead.
                    var table = this.BuildSalesByYearSeasonReport(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j158",
                    "j179"
                }, new List<string> { "j1b7" });
                    break;
                }
                case "j161":
                {
                    // The first list pairs "j248" with "j26f", which no other case uses.
                    var table = this.LoadVentasPeriodoCategoria(this.GetFechaDesde(), this.GetFechaHasta());
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j26f"
                }, new List<string> { "j237" });
                    break;
                }
                case "j162":
                {
                    // The average and monthly builders in j162 to j165 take no date arguments and
                    // have no null guard.
                    dataSet.Tables.Add(this.BuildAverageDailySalesReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, null);
                    break;
                }
                case "j163":
                {
                    dataSet.Tables.Add(this.BuildAverageDailyUnitsReport());
                    this.ShowReport(dataSet, new List<string> { "j248" }, null);
                    break;
                }
                case "j164":
                {
                    dataSet.Tables.Add(this.BuildMonthlySalesReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j165":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.BuildMonthlyProfitReport());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j166":
                {
                    // The second list for j166 to j168 depends on a setting instead of being
                    // fixed.
                    dataSet.Tables.Add(this.BuildSalesIvaTable());
                    // This starts as null, but both branches below assign it, so ShowReport never
                    // receives the null.
                    List<string> taxColumns = null;
                    // When IngresosBrutosVentas is true, the list gets an eighth key, "j258", at
                    // the end. The first seven keys are the same in both branches. The setting is
                    // read on each run, so a change takes effect on the next report.
                    if (Configuraciones.IngresosBrutosVentas)
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252",
                    "j258"
                };
                    }
                    else
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252"
                };
                    }
                    this.ShowReport(dataSet, new List<string> { "j248" }, taxColumns);
                    break;
                }
                case "j167":
                {
                    // j167 repeats the j166 list choice and only adds "j152" to the first list.
                    dataSet.Tables.Add(this.BuildSalesIvaTable());
                    List<string> taxColumns;
                    if (Configuraciones.IngresosBrutosVentas)
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252",
                    "j258"
                };
                    }
                    else
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252"
                };
                    }
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j152"
                }, taxColumns);
                    break;
                }
                case "j168":
                {
                    // j168 differs from j167 only in its builder, BuildGroupedSalesIvaTable.
                    dataSet.Tables.Add(this.BuildGroupedSalesIvaTable());
                    List<string> taxColumns;
                    if (Configuraciones.IngresosBrutosVentas)
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252",
                    "j258"
                };
                    }
                    else
                    {
                        taxColumns = new List<string>
                {
                    "j132",
                    "j25e",
                    "j227",
                    "j25c",
                    "j2bb",
                    "j25a",
                    "j252"
                };
                    }
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j152"
                }, taxColumns);
                    break;
                }
                case "j169":
                {
                    // This list is fixed and does not depend on the IngresosBrutosVentas setting.
                    dataSet.Tables.Add(this.BuildPurchaseIvaTable());
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j227",
                    "j26a",
                    "j252"
                });
                    break;
                }
                case "j170":
                {
                    // Both lists hold one key, "j170" and "j172".
                    dataSet.Tables.Add(this.BuildPerceptionsReport());
                    this.ShowReport(dataSet, new List<string> { "j170" }, new List<string> { "j172" });
                    break;
                }
                case "j171":
                {
                    // The first list has three keys ending in "j257" and "j26b".
                    dataSet.Tables.Add(this.BuildAccountMovementsTable());
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j257",
                    "j26b"
                }, new List<string> { "j237" });
                    break;
                }
                case "j172":
                {
                    // j172 and j174 share BuildClientesPorDiasTable and differ only in the integer
                    // argument, 30 here and 0 there.
                    dataSet.Tables.Add(this.BuildClientesPorDiasTable(30));
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j173":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.BuildClientesTable());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j174":
                {
                    dataSet.Tables.Add(this.BuildClientesPorDiasTable(0));
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j175":
                {
                    // Both lists are null.
                    dataSet.Tables.Add(this.BuildClientesDetalleTable());
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j176":
                {
                    // j176 to j178 share BuildStockCostoTable with the flag pairs (false,false),
                    // (false,true) and (true,false). All three pass { "j161" } and null.
                    dataSet.Tables.Add(this.BuildStockCostoTable(false, false));
                    this.ShowReport(dataSet, new List<string> { "j161" }, null);
                    break;
                }
                case "j177":
                {
                    dataSet.Tables.Add(this.BuildStockCostoTable(false, true));
                    this.ShowReport(dataSet, new List<string> { "j161" }, null);
                    break;
                }
                case "j178":
                {
                    dataSet.Tables.Add(this.BuildStockCostoTable(true, false));
                    this.ShowReport(dataSet, new List<string> { "j161" }, null);
                    break;
                }
                case "j179":
                {
                    // The null guard returns early, and the lists are null.
                    var table = this.BuildStockMovementsTable();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j180":
                {
                    // This is a parameterless loader with a null guard.
                    var table = this.LoadValorizacionStock();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    // When a main price list id is configured, meaning not null and not empty,
                    // "j1e6" is appended after "j26c" in the second list. With an empty or null
                    // id, only "j26c" is passed.
                    if (!string.IsNullOrEmpty(Configuraciones.idListaPreciosPrincipal))
                    {
                        this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string>
                {
                    "j26c",
                    "j1e6"
                });
                    }
                    else
                    {
                        this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string> { "j26c" });
                    }
                    break;
                }
                case "j181":
                {
                    // j181 to j183 share LoadStockCostoProveedor. The (false,false) call pairs
                    // with "j161" in the first list, while (false,true) and (true,true) pair with
                    // "j24a". All three use { "j26c" } as the second list.
                    var table = this.LoadStockCostoProveedor(false, false);
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j161"
                }, new List<string> { "j26c" });
                    break;
                }
                case "j182":
                {
                    var table = this.LoadStockCostoProveedor(false, true);
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string> { "j26c" });
                    break;
                }
                case "j183":
                {
                    var table = this.LoadStockCostoProveedor(true, true);
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j24a"
                }, new List<string> { "j26c" });
                    break;
                }
                case "j184":
                {
                    // The first list is "j5b" and "j1af", and the second argument is null.
                    var table = this.LoadClientesVendedores();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j5b",
                    "j1af"
                }, null);
                    break;
                }
                case "j185":
                {
                    // j185 and j186 pass the same list pair and differ only in their loader.
                    var table = this.LoadDeudasClientes();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j172" });
                    break;
                }
                case "j186":
                {
                    var table = this.LoadDeudaClientesAntiguedad();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j172" });
                    break;
                }
                case "j187":
                {
                    // j187 and j188 share the second list. Their first lists differ in the second
                    // key, "j142" against "j210".
                    var table = this.LoadProductosPorCliente();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j142"
                }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j188":
                {
                    var table = this.LoadProductosClienteCantidad();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j210"
                }, new List<string>
                {
                    "j3b",
                    "j237"
                });
                    break;
                }
                case "j189":
                {
                    // The second list has three keys, ending in "j26d".
                    var table = this.SalesInvoicesReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j132",
                    "j252",
                    "j26d"
                });
                    break;
                }
                case "j190":
                {
                    // This is the j189 list without "j26d".
                    var table = this.SalesInvoiceDetailsReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string>
                {
                    "j132",
                    "j252"
                });
                    break;
                }
                case "j191":
                {
                    // The list pair matches j79.
                    var table = this.BuildOutOfStockTable();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j143" });
                    break;
                }
                case "j192":
                {
                    // The first list matches j145. The second list has five keys, starting with
                    // "j132".
                    var table = this.BuildGananciaReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j148"
                }, new List<string>
                {
                    "j132",
                    "j252",
                    "j26e",
                    "j249",
                    "j25f"
                });
                    break;
                }
                case "j193":
                {
                    // Both lists are null.
                    var table = this.BuildProveedoresReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, null);
                    break;
                }
                case "j194":
                {
                    // The second list is "j263" alone.
                    var table = this.BuildProveedoresDeudaReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j263" });
                    break;
                }
                case "j195":
                {
                    // The first list pairs "j248" with "j170".
                    var table = this.BuildComprasReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j170"
                }, new List<string>
                {
                    "j3b",
                    "j252"
                });
                    break;
                }
                case "j196":
                {
                    // j196 and j197 share the list pair { "j248" } and { "j252" }.
                    var table = this.BuildNotasCreditoReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j252" });
                    break;
                }
                case "j197":
                {
                    var table = this.BuildNotasCreditoOrigenReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j248" }, new List<string> { "j252" });
                    break;
                }
                case "j198":
                {
                    // The first argument is null and the second list is { "j252" }.
                    var table = this.BuildPresupuestosReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, null, new List<string> { "j252" });
                    break;
                }
                case "j199":
                {
                    // The first list is { "j121" } and the second is { "j3b" }.
                    var table = this.BuildRemitosReport();
                    if (table == null)
                    {
                        return;
                    }
                    dataSet.Tables.Add(table);
                    this.ShowReport(dataSet, new List<string> { "j121" }, new List<string> { "j3b" });
                    break;
                }
                case "j200":
                {
                    // The third argument for j200 is derived from the table itself. It holds every
                    // column name that IncludeBranchColumn accepts, in column order, followed by
                    // "j252". For columns X, Y and Z where only Y is accepted, ShowReport gets {
                    // Y, "j252" }.
                    var table = this.BuildStockByBranchTable();
                    if (table == null)
                    {
                        return;
                    }
                    // The names are copied before the table joins the DataSet. Adding the table
                    // does not change its columns, so the order of these two steps does not affect
                    // the result.
                    var columnNames = new List<string>();
                    foreach (DataColumn dataColumn in table.Columns)
                    {
                        columnNames.Add(dataColumn.ColumnName);
                    }
                    dataSet.Tables.Add(table);
                    // The predicate is a static method reached through
                    // DelegateCache.ColumnPredicates. Where is lazy, and ToList runs it once over
                    // the names, producing a new list that can then be appended to.
                    var sumColumns = columnNames.Where(new Func<string, bool>(ControlReportes.DelegateCache.ColumnPredicates.IncludeBranchColumn)).ToList<string>();
                    // This is appended after the filter, so "j252" ends the list whatever the
                    // predicate accepts.
                    sumColumns.Add("j252");
                    this.ShowReport(dataSet, new List<string> { "j248" }, sumColumns);
                    break;
                }
                case "j201":
                {
                    // j201 follows the j200 steps with IncludeSupplierColumn as the filter and
                    // "j248", "j158", "j179" as the first list.
                    var table = this.BuildSupplierStockTable();
                    if (table == null)
                    {
                        return;
                    }
                    var columnNames = new List<string>();
                    foreach (DataColumn dataColumn in table.Columns)
                    {
                        columnNames.Add(dataColumn.ColumnName);
                    }
                    dataSet.Tables.Add(table);
                    var sumColumns = columnNames.Where(new Func<string, bool>(ControlReportes.DelegateCache.ColumnPredicates.IncludeSupplierColumn)).ToList<string>();
                    sumColumns.Add("j252");
                    this.ShowReport(dataSet, new List<string>
                {
                    "j248",
                    "j158",
                    "j179"
                }, sumColumns);
                    break;
                }
            }
            // This is reached after a completed case and also when no case matched. Each
            // null-guarded early return skips it.
            try
            {
                // This stores DateTime.Now, the local clock time after the report was handed to
                // ShowReport, through a new OrquestadorParametros instance.
                new OrquestadorParametros().GuardarFechaUltimoReporte(DateTime.Now);
            }
            catch (Exception exception)
            {
                // Any exception from the save is logged through BaseUtil.LogException and then
                // dropped. A failure to record the time therefore does not reach the caller and
                // does not affect the report already shown.
                BaseUtil.LogException(exception);
            }
        }
    }
}
