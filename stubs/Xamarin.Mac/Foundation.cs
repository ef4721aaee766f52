// Stand-in for Xamarin.Mac's Foundation namespace: only the members that the program calls.
// Plus the empty CoreFoundation and SystemConfiguration namespaces that ViewController names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector) { Selector = selector; }
        public string Selector { get; }
    }

    public class NSObject : IDisposable
    {
        public NSObject() { }

        public NSObject(IntPtr handle) { }

        public virtual void AwakeFromNib() { }

        /// <summary>Posts the action to the main loop, as AppKit does.</summary>
        public void BeginInvokeOnMainThread(Action action) => AppKit.Host.Post(action);

        public void Dispose() { }
    }

    public class NSNotification : NSObject
    {
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string path) { Path = path; }

        public static NSUrl FromFilename(string path) => new NSUrl(path);

        public string Path { get; }

        public string RelativePath => Path;
    }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        readonly SortedSet<nuint> indexes;

        public NSIndexSet() : this(Array.Empty<nuint>()) { }

        public NSIndexSet(IEnumerable<nuint> indexes) { this.indexes = new SortedSet<nuint>(indexes); }

        public nuint Count => (nuint)indexes.Count;

        public bool Contains(nuint index) => indexes.Contains(index);

        public IEnumerator<nuint> GetEnumerator() => indexes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace CoreFoundation
{
    /// <summary>Placeholder: ViewController names this namespace but calls nothing in it.</summary>
    public class DispatchQueue
    {
    }
}

namespace SystemConfiguration
{
    /// <summary>Placeholder: ViewController names this namespace but calls nothing in it.</summary>
    public class NetworkReachability
    {
    }
}
