/*
 * Defines the base for commands and their results. Execute returns a CommandOutput whose ToString
 * gives the text to show, and the base ToString throws, so each output type must override it.
 */
using System.Diagnostics;
using ZenbeFen.idtm.CLI;
using ZenbeFen.idtm.JsonTypes;

namespace ZenbeFen.idtm.Commands;

public abstract class Command
{
    public abstract ProgramParameter CommandParameter { get; }
        
    protected Stopwatch CommandTime { get; set; }

    public abstract CommandOutput Execute();
}

public abstract class CommandOutput
{
    public override string ToString()
    {
        throw new System.InvalidOperationException("Please override the ToString method in derived class.");
    }
}

public class SummaryCommandOutput : CommandOutput
{
    public SummaryCommandOutput(string summary)
    {
        this.Summary = summary;
    }

    public string Summary { get; }

    public override string ToString()
    {
        return this.Summary;
    }
}
