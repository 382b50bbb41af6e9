namespace ZenbeFen.DtmAdapter.Managers.ParameterManagement
{
  using System;

  /// <summary>
  /// Holds a name and a descriptor, but exposes neither of them.
  /// </summary>
  internal class DtmVariable
  {
    /// <summary>
    /// <see cref="Fdt.Transformers.Fdt121Schema.NsFdtDataTypes.Name"/>
    /// the keyword within the GUI language that labels the variable appropriately for the application or the reference name to the UIDefinition of the device type.
    /// </summary>
    private readonly string _Name;

    /// <summary>
    /// <see cref="Fdt.Transformers.Fdt121Schema.NsFdtDataTypes.ItemSelector"/>
    /// the path to the element in the DTM or the method that is called to derive a value for the element.
    /// </summary>
    private readonly string _Descriptor;

    /// <summary>
    /// Both values are stored as given, without any checks.
    /// </summary>
    public DtmVariable(String name, String descriptor)
    {
      _Name = name;
      _Descriptor = descriptor;
    }
  }
}
