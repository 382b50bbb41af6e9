/*
 * Extends a parameter into a top-level command with its Command, the option names it allows, and
 * the options actually parsed, kept in the order they appeared.
 */
using System.Collections.Generic;
using ZenbeFen.idtm.Commands;

namespace ZenbeFen.idtm.CLI;

public class ProgramParameter : Parameter
{
    public Command Command { get; set; }
    public ParameterDictionary Parameters { get; set; } = new ParameterDictionary();
    public List<Option> Options { get; set; } = new List<Option>();
}

public class Option	
{	
    public string Name;	
    public string Value;

    public Option(string name, bool isHidden = false)	
    {	
        this.Name = name;	
    }	
}
