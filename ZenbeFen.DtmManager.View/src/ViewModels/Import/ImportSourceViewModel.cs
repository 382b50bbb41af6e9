/*
 * Immutable import source: a path plus a flag telling whether it names a single file or a folder
 * to search. ToString returns the path.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    using Environment.Mvvm;

    public class ImportSourceViewModel : BaseViewModel
    {
        public string Path { get; }

        public bool IsFileSource { get; }

        public ImportSourceViewModel(string path, bool isFileSource)
        {
            Path = path;
            IsFileSource = isFileSource;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
