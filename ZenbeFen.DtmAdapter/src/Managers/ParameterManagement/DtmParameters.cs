/*
 * Result of DtmParameterDocument.FromXml: the raw input, the parsed tag, addresses, active
 * protocol and network data, and text describing any parsing error.
 */
namespace ZenbeFen.DtmAdapter.Managers.ParameterManagement
{
  using System;
  using System.Collections.Generic;
  using Fdt.Dtm.Network;

  public class DtmParameters
  {
    public string InputXml
    {
      get;
      set;
    }

    public string ParsingErrors
    {
      get;
      set;
    }

    public Dictionary<Guid, AddressInfo> AddressInfoList
    {
      get;
      set;
    }

    public string Tag
    {
      get;
      set;
    }

    public Guid ActiveProtocol
    {
      get;
      set;
    }

    public NetworkData NetworkData
    {
      get;
      set;
    }
  }
}
