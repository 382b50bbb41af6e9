/*
 * Models command-line parameters. A Parameter holds a name, usage text, a value and a set flag. A
 * ProgramParameter adds the Command that runs it, its sub-parameters keyed by name, and the
 * options parsed for it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenbeFen.iDtm.Commands;

namespace ZenbeFen.iDtm.CLI
{
	public class Parameter
	{
		#region Public properties

		public string Name { get; set; }
		public string Usage { get; set; }
		public string Value { get; set; }
		public string[] UsageExamples { get; set; } = new string[0];
		public string[] Descriptions { get; set; } = new string[0];
		public bool IsSet { get; set; }
		public object DefaultValue { get; set; }

		#endregion
	}

	public class ParameterDictionary : KeyedCollection<string, Parameter>
	{
		/// <summary>
		/// Name is the key, so adding two parameters with the same Name throws ArgumentException.
		/// </summary>
		protected override string GetKeyForItem(Parameter item)
		{
			return item.Name;
		}

		/// <summary>
		/// Looks the item up by Name when present; otherwise returns false with a null parameter.
		/// </summary>
		public bool TryGetValue(string key, out Parameter parameter)
		{
			if (Contains(key))
			{
				parameter = this[key];
				return true;
			}
			else
			{
				parameter = null;
				return false;
			}
		}
	}

	public class ProgramParameter : Parameter
	{
		#region Public properties

		public Command Command { get; set; }
		public ParameterDictionary Parameters { get; set; } = new ParameterDictionary();
		public List<Option> Options { get; set; } = new List<Option>();

		#endregion
	}

	public class Option
	{
		public string Name;
		public string Value;

		public Option(string name, bool isHidden = false)
		{
			Name = name;
		}
	}
}
