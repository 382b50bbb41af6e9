using Fdi.Ui.DataModel;
using System.Collections.ObjectModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a grid  View Model interface.
    /// </summary>
    public interface IGridViewModel : IContentViewModelBase
    {

        /// <summary>
        /// Gets the vectors that comprise the grid.
        /// </summary>
        ReadOnlyCollection<IVectorViewModel> Vectors { get; }

        /// <summary>
        /// Gets a hint about how the grid should be oriented.  Items shall be placed starting in the
        /// upper left corner of a grid and will then either flow from left to right or from top to
        /// bottom.
        /// </summary>
        OrientationT Orientation { get; }

        /// <summary>
        /// Gets information about whether a grid should be displayed by the UIP.
        /// </summary>
        /// <value> The handling. </value>
        HandlingT Handling { get; }
    }
}
