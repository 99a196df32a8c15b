/*
 * Holds COM class and interface identifiers as Guid values for the symbol binder and the two
 * metadata import interfaces, for code that must name them.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace MELMEREN {
 /// <summary>
 /// Interfaces not otherwise defined.
 /// </summary>
 internal static class Guids {
  public static readonly Guid CLSID_CorSymBinder=new Guid("0A29FF9E-7F9C-4437-8B11-F424491E3931");

  public static readonly Guid IID_IMetaDataImport=new Guid("7DAC8207-D3AE-4c75-9B67-92801A497D44");
  public static readonly Guid IID_IMetaDataImport2=new Guid("FCE5EFA0-8BBA-4f8e-A036-8F2022B08466");
 }
}
