using System.Collections.Generic;
using System.IO;
using Foundation;

namespace CalnoTro
{
    /// <summary>
    /// A row of the mailbox tree: the root, a folder or a mailbox file. Tag is the mailbox's path
    /// in the tree (folder names and file name without extension), which the exports mirror.
    /// </summary>
    public class Node : NSObject
    {
        public Node(string title, string tag, string fullPath)
        {
            Title = title;
            Tag = tag;
            FullPath = fullPath;
        }

        public string Title { get; set; }

        public string Tag { get; set; }

        public string FullPath { get; set; }

        public Node Parent { get; set; }

        /// <summary>Whether the row is ticked; every row starts ticked.</summary>
        public bool State { get; set; } = true;

        public List<Node> Tab2TableList { get; } = new List<Node>();

        /// <summary>The root (no path) and folders hold rows; mailbox files don't.</summary>
        public bool IsItemGroup
        {
            get
            {
                return FullPath.Length == 0 || Directory.Exists(FullPath);
            }
        }
    }

    /// <summary>A file or folder that the user added on the first tab.</summary>
    public class SelectedPath
    {
        public SelectedPath(string mboxPath, string sourcePath, bool isFolder)
        {
            MBOXPath = mboxPath;
            SourcePath = sourcePath;
            this.isFolder = isFolder;
        }

        public string MBOXPath { get; set; }

        public string SourcePath { get; set; }

        public bool isFolder { get; set; }
    }
}
