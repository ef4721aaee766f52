// Plain stand-in for Aspose.Email's Outlook PST storage: no served package writes PST files. It
// keeps the folder tree and the messages (as MIME) in a JSON file at the .pst path, written through
// on each change, and reads it back with FromFile. Only the members that the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public class PersonalStorage : IDisposable
    {
        internal class FolderData
        {
            public string Name { get; set; } = "";
            public List<string> Messages { get; set; } = new List<string>();
            public List<FolderData> Folders { get; set; } = new List<FolderData>();
        }

        readonly string path;
        readonly FolderData root;

        PersonalStorage(string path, FolderData root)
        {
            this.path = path;
            this.root = root;
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            var storage = new PersonalStorage(path, new FolderData());
            storage.Write();
            return storage;
        }

        public static PersonalStorage FromFile(string path) =>
            new PersonalStorage(path, JsonSerializer.Deserialize<FolderData>(File.ReadAllText(path)));

        public FolderInfo RootFolder => new FolderInfo(this, root);

        internal void Write() => File.WriteAllText(path, JsonSerializer.Serialize(root));

        /// <summary>Every change is already written through and no file is kept open, so there is
        /// nothing left to write or release.</summary>
        public void Dispose()
        {
        }
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        readonly PersonalStorage.FolderData data;

        public FolderInfo() : this(null, new PersonalStorage.FolderData()) { }

        internal FolderInfo(PersonalStorage storage, PersonalStorage.FolderData data)
        {
            this.storage = storage;
            this.data = data;
        }

        public FolderInfo AddSubFolder(string name)
        {
            var folder = new PersonalStorage.FolderData { Name = name };
            data.Folders.Add(folder);
            storage?.Write();
            return new FolderInfo(storage, folder);
        }

        /// <summary>The subfolder of that name, or null.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            var folder = data.Folders.FirstOrDefault(f => f.Name == name);
            return folder == null ? null : new FolderInfo(storage, folder);
        }

        public string AddMessage(MapiMessage message)
        {
            var mime = new MemoryStream();
            message.Mime.WriteTo(mime);
            data.Messages.Add(Convert.ToBase64String(mime.ToArray()));
            storage?.Write();
            return (data.Messages.Count - 1).ToString();
        }
    }
}
