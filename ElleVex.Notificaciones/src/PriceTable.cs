using BaseLibrary;
using ElleVex.Modelo;
using System;

public static partial class PriceTable
{
  /// <summary>
  /// The weekly backup: the timer asks every few hours, and the database is backed up into the
  /// Backups folder when no backup was made in this run or the last one is a week old.
  /// </summary>
  public static void RealizarBackupSemanal()
  {
    if (PriceTable.lastUpdate.HasValue && PriceTable.lastUpdate.Value.AddDays(7) > DateTime.Now)
      return;
    string archivo = new OrquestadorDB().RealizarBackup();
    PriceTable.lastUpdate = DateTime.Now;
    BaseUtil.LogText(string.Format("Backup semanal realizado: {0}", archivo), true);
  }
}

public sealed partial class PriceRow
{
  public void SetKind(RowKind kind)
  {
    this.kind = kind;
  }

  public void SetQuantity(int quantity)
  {
    this.quantity = quantity;
  }

  public void SetCode(string code)
  {
    this.code = code;
  }

  public void SetDescription(string description)
  {
    this.description = description;
  }
}

public enum RowKind
{
  BOTON,
  ELASTICO,
  APLIQUE,
  ENTRETELA,
  HILO,
  SOPORTE,
  PEGOTINA
}
