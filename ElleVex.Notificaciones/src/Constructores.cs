/*
 * Sets up startup state and service installation. A static price table is filled with eight fixed
 * rows, each with a kind, quantity, code and description. A processor constructor puts a default
 * user into Global.Usuario when none is set. An installer registers the host as an automatically
 * started Windows service that runs as LocalSystem. The static rows and lastUpdate fields are
 * filled by the static constructor before any other PriceTable member runs.
 */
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

  static PriceTable()
  {
    // Starts with no value, so lastUpdate.HasValue is false until other code assigns it.
    PriceTable.lastUpdate = new DateTime?();
    List<PriceRow> list = new List<PriceRow>();
    PriceRow boton = new PriceRow();
    boton.SetKind(RowKind.BOTON);
    boton.SetQuantity(7);
    boton.SetCode(StringResources.cg(-1435012769));
    boton.SetDescription(StringResources.cg(-1435012697));
    list.Add(boton);
    PriceRow elastico = new PriceRow();
    elastico.SetKind(RowKind.ELASTICO);
    elastico.SetQuantity(10);
    elastico.SetCode(StringResources.cg(-1435012734));
    elastico.SetDescription(StringResources.cg(-1435012630));
    list.Add(elastico);
    PriceRow aplique = new PriceRow();
    aplique.SetKind(RowKind.APLIQUE);
    aplique.SetQuantity(20);
    aplique.SetCode(StringResources.cg(-1435013067));
    aplique.SetDescription(StringResources.cg(-1435013091));
    list.Add(aplique);
    PriceRow entretela = new PriceRow();
    entretela.SetKind(RowKind.ENTRETELA);
    entretela.SetQuantity(15);
    entretela.SetCode(StringResources.cg(-1435013000));
    entretela.SetDescription(StringResources.cg(-1435013049));
    list.Add(entretela);
    PriceRow hilo20 = new PriceRow();
    hilo20.SetKind(RowKind.HILO);
    hilo20.SetQuantity(20);
    hilo20.SetCode(StringResources.cg(-1435012959));
    hilo20.SetDescription(StringResources.cg(-1435012984));
    list.Add(hilo20);
    // This second HILO row has quantity 30 and its own code, but it reuses the description
    // resource of the quantity-20 row, so the two rows share both kind and description.
    PriceRow hilo30 = new PriceRow();
    hilo30.SetKind(RowKind.HILO);
    hilo30.SetQuantity(30);
    hilo30.SetCode(StringResources.cg(-1435012886));
    hilo30.SetDescription(StringResources.cg(-1435012984));
    list.Add(hilo30);
    // SOPORTE and PEGOTINA rows never receive a description through SetDescription, unlike the first six rows.
    PriceRow soporte = new PriceRow();
    soporte.SetKind(RowKind.SOPORTE);
    soporte.SetQuantity(30);
    soporte.SetCode(StringResources.cg(-1435012302));
    list.Add(soporte);
    PriceRow pegotina = new PriceRow();
    pegotina.SetKind(RowKind.PEGOTINA);
    pegotina.SetQuantity(30);
    pegotina.SetCode(StringResources.cg(-1435012312));
    list.Add(pegotina);
    // The list is stored in the field only after all eight rows are built.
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
    // Only a null Global.Usuario is replaced, by a user with id 19, so building more processors
    // keeps an existing user.
    if (Global.Usuario != null)
      return;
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
  /// Adding both installers to Installers makes installation register the service and its
  /// LocalSystem account together; the null credentials go with that built-in account.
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
