/*
 * Supplies the AppKit tables with rows from plain lists: each data source owns a public List that
 * other code fills, and the paired delegate, built with that same data source, reads the list by
 * row index to make each cell view. The path table shows each SelectedPath as a label, and the
 * export table picks an ExportTable field by column identifier. The mailbox tree goes through an
 * outline view, where each Node is drawn as a check box. The lists are read on every row request,
 * so a table shows a change only after it reloads.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace CalnoTro
{
    /// <summary>The files and folders of the first tab.</summary>
    public class PathTableDataSource : NSTableViewDataSource
    {
        public List<SelectedPath> Paths = new List<SelectedPath>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Paths.Count;
        }
    }

    public class PathTableDelegate : NSTableViewDelegate
    {
        readonly PathTableDataSource dataSource;

        public PathTableDelegate(PathTableDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // Every column gets the same label, the path's MBOXPath.
            return NSTextField.CreateLabel(dataSource.Paths[(int)row].MBOXPath);
        }
    }

    /// <summary>The mailbox tree: Tab2TableList holds the root node.</summary>
    public class Tab2TableDataSource : NSOutlineViewDataSource
    {
        public List<Node> Tab2TableList = new List<Node>();

        List<Node> Children(NSObject item)
        {
            // AppKit passes null for the outline's top level, so null maps to this source's own
            // list and any other item to that node's children; an item that is not a Node throws
            // on the cast.
            return item == null ? Tab2TableList : ((Node)item).Tab2TableList;
        }

        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            return Children(item).Count;
        }

        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            return Children(item)[(int)childIndex];
        }

        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            // Expandability is decided from the disk on each call: a node with an empty FullPath
            // or an existing directory path expands, so a folder that no longer exists shows as a
            // leaf.
            return ((Node)item).IsItemGroup;
        }
    }

    /// <summary>Shows each row as a check box; ticking a group ticks or unticks all below it.</summary>
    public class Tab2TableDelegate : NSOutlineViewDelegate
    {
        readonly Tab2TableDataSource dataSource;

        public Tab2TableDelegate(Tab2TableDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            var node = (Node)item;
            // Declared before it is assigned so that the click lambda can read the box it belongs
            // to.
            NSButton check = null;
            check = NSButton.CreateCheckbox(node.Title, () =>
            {
                // A click sets this node and its whole subtree, then reloads the outline so that
                // every descendant's box is redrawn; a parent is never changed when a child is
                // ticked or unticked.
                SetState(node, check.State == NSCellStateValue.On);
                outlineView.ReloadData();
            });
            check.State = node.State ? NSCellStateValue.On : NSCellStateValue.Off;
            return check;
        }

        static void SetState(Node node, bool state)
        {
            node.State = state;
            foreach (Node child in node.Tab2TableList)
                SetState(child, state);
        }
    }

    /// <summary>A row of the export table.</summary>
    public class ExportTable
    {
        public ExportTable(string mboxFile, string totalItems, string exportedItems, string status)
        {
            MboxFile = mboxFile;
            TotalItems = totalItems;
            ExportedItems = exportedItems;
            Status = status;
        }

        public string MboxFile { get; }

        public string TotalItems { get; }

        public string ExportedItems { get; }

        public string Status { get; }
    }

    public class ExportTableDataSource : NSTableViewDataSource
    {
        public List<ExportTable> ExportList = new List<ExportTable>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return ExportList.Count;
        }
    }

    public class ExportTableDelegate : NSTableViewDelegate
    {
        readonly ExportTableDataSource dataSource;

        public ExportTableDelegate(ExportTableDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            ExportTable item = dataSource.ExportList[(int)row];
            // Any identifier other than File, Total and Exported, unknown ones included, shows
            // Status.
            switch (tableColumn.Identifier)
            {
                case "File":
                    return NSTextField.CreateLabel(item.MboxFile);
                case "Total":
                    return NSTextField.CreateLabel(item.TotalItems);
                case "Exported":
                    return NSTextField.CreateLabel(item.ExportedItems);
                default:
                    return NSTextField.CreateLabel(item.Status);
            }
        }
    }
}
