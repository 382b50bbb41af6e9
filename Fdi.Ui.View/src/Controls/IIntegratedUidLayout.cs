using System;

namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// A child of a UID panel that lays out UID items itself (a group, a tab view): it tells the
    /// panel how many columns it takes and whether it takes a whole row.
    /// </summary>
    public interface IIntegratedUidLayout
    {
        /// <summary>True when the child takes the whole row of the panel.</summary>
        bool SpanRow { get; }

        /// <summary>The number of columns the child takes; null when it has none of its own.</summary>
        int? ColumnCount { get; }

        /// <summary>Raised when ColumnCount changes, so the panel measures again.</summary>
        event EventHandler ColumnCountChanged;

        /// <summary>Set once the child's content has been laid out by its panel.</summary>
        bool IsControlRendered { get; set; }
    }
}
