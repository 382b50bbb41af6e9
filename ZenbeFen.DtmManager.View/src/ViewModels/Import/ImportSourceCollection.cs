/*
 * Holds the import sources, each either a single file or a folder, and turns them into a flat list
 * of candidate file paths. ScanFiles, or ScanFilesAsync on a thread-pool thread, takes file
 * sources as they are. It searches each folder source and all its subfolders for names matching
 * the pattern given at construction, then replaces ScannedFiles with the result.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    public class ImportSourceCollection : System.Collections.ObjectModel.ObservableCollection<ImportSourceViewModel>
    {
        public ICollection<string> ScannedFiles { get; set; }

        public ImportSourceCollection(string searchPattern)
        {
            _SearchPattern = searchPattern;
        }

        public Task ScanFilesAsync()
        {
            // Runs the scan through Task.Run, so Items is enumerated off the calling thread.
            return Task.Run(() => ScanFiles());
        }

        public void ScanFiles()
        {
            var files = new List<string>();

            foreach (var item in Items)
            {
                if (item.IsFileSource)
                {
                    files.Add(item.Path);
                    continue;
                }

                // Duplicates are not removed: a file given as a file source and also found under a
                // folder source appears twice.
                foreach (var fileName in GetFiles(item.Path, _SearchPattern))
                {
                    files.Add(fileName);
                }
            }

            // ScannedFiles is replaced only after every source has been handled. It stays unset
            // until the first scan.
            ScannedFiles = files;
        }

        private IEnumerable<string> GetFiles(string path, string searchPattern)
        {
            // Walks the tree breadth-first with a queue. Example: a root holding files a and b and
            // subfolders X and Y yields a, b, then X's files, then Y's, then their subfolders. A
            // failure to list a folder's subfolders or files is swallowed, so that folder
            // contributes nothing at that step and the walk goes on.
            var queue = new Queue<string>();
            queue.Enqueue(path);
            while (queue.Count > 0)
            {
                path = queue.Dequeue();
                try
                {
                    foreach (var subDir in Directory.GetDirectories(path))
                    {
                        queue.Enqueue(subDir);
                    }
                }
                catch
                {
                }
                string[] files = null;
                try
                {
                    files = Directory.GetFiles(path, searchPattern);
                }
                catch
                {
                }

                if (files != null)
                {
                    foreach (var fileName in files)
                    {
                        yield return fileName;
                    }
                }
            }
        }

        private readonly string _SearchPattern;
    }
}
