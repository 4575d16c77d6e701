using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data.Common;
using System.Data.Objects;
using System.Net.Mail;
using System.ServiceProcess;
using SLDocument = SpreadsheetLight.SLDocument;

public static partial class PriceTable
{
  private static DateTime? lastUpdate;
  private static List<PriceRow> rows;

  /// <summary>
  /// Builds the fixed category table once per AppDomain; lastUpdate starts empty (no value) so
  /// nothing counts as refreshed yet.
  /// </summary>
  static PriceTable()
  {
    PriceTable.lastUpdate = new DateTime?();
    List<PriceRow> list = new List<PriceRow>();
    PriceRow obj1 = new PriceRow();
    obj1.SetKind(RowKind.BOTON);
    obj1.SetQuantity(7);
    obj1.SetCode(StringResources.cg(-1435012769));
    obj1.SetDescription(StringResources.cg(-1435012697));
    list.Add(obj1);
    PriceRow obj2 = new PriceRow();
    obj2.SetKind(RowKind.ELASTICO);
    obj2.SetQuantity(10);
    obj2.SetCode(StringResources.cg(-1435012734));
    obj2.SetDescription(StringResources.cg(-1435012630));
    list.Add(obj2);
    PriceRow obj3 = new PriceRow();
    obj3.SetKind(RowKind.APLIQUE);
    obj3.SetQuantity(20);
    obj3.SetCode(StringResources.cg(-1435013067));
    obj3.SetDescription(StringResources.cg(-1435013091));
    list.Add(obj3);
    PriceRow obj4 = new PriceRow();
    obj4.SetKind(RowKind.ENTRETELA);
    obj4.SetQuantity(15);
    obj4.SetCode(StringResources.cg(-1435013000));
    obj4.SetDescription(StringResources.cg(-1435013049));
    list.Add(obj4);
    PriceRow obj5 = new PriceRow();
    obj5.SetKind(RowKind.HILO);
    obj5.SetQuantity(20);
    obj5.SetCode(StringResources.cg(-1435012959));
    obj5.SetDescription(StringResources.cg(-1435012984));
    list.Add(obj5);
    // HILO appears twice, with quantities 20 and 30 and the same second text, so lookups by
    // RowKind alone are not unique.
    PriceRow obj6 = new PriceRow();
    obj6.SetKind(RowKind.HILO);
    obj6.SetQuantity(30);
    obj6.SetCode(StringResources.cg(-1435012886));
    obj6.SetDescription(StringResources.cg(-1435012984));
    list.Add(obj6);
    // SOPORTE and PEGOTINA rows never receive a description through SetDescription, unlike the first six rows.
    PriceRow obj7 = new PriceRow();
    obj7.SetKind(RowKind.SOPORTE);
    obj7.SetQuantity(30);
    obj7.SetCode(StringResources.cg(-1435012302));
    list.Add(obj7);
    PriceRow obj8 = new PriceRow();
    obj8.SetKind(RowKind.PEGOTINA);
    obj8.SetQuantity(30);
    obj8.SetCode(StringResources.cg(-1435012312));
    list.Add(obj8);
    PriceTable.rows = list;
  }
}

public sealed partial class PriceRow
{
  private RowKind kind;
  private int quantity;
  private string code;
  private string description;

  public PriceRow()
  {
  }
}

public sealed partial class ProcesadorSucursales
{
  public ProcesadorSucursales()
  {
    // Only installs the default user when no session exists, so an existing Global.Usuario is
    // never replaced.
    if (Global.Usuario != null)
      return;
    // Fixed id 19 is assigned as the default user's id.
    Global.Usuario = new Usuario()
    {
      id = 19,
      nombreUsuario = StringResources.cg(-1435012145)
    };
  }
}

[RunInstaller(true)]
public sealed class ServiceHostInstaller : Installer
{
  private IContainer components;
  private ServiceProcessInstaller processInstaller;
  private ServiceInstaller serviceInstaller;

  public ServiceHostInstaller()
  {
    this.InitializeComponent();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// LocalSystem ignores Username and Password, so both stay null; Automatic makes the service
  /// start with Windows.
  /// </summary>
  private void InitializeComponent()
  {
    this.processInstaller = new ServiceProcessInstaller();
    this.serviceInstaller = new ServiceInstaller();
    this.processInstaller.Account = ServiceAccount.LocalSystem;
    this.processInstaller.Password = null;
    this.processInstaller.Username = null;
    this.serviceInstaller.ServiceName = StringResources.cg(-1435010113);
    this.serviceInstaller.StartType = ServiceStartMode.Automatic;
    this.Installers.AddRange(new Installer[] { this.processInstaller, this.serviceInstaller });
  }
}
