// Stand-in for Xamarin.Mac's Foundation: only the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppKit;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; }
    }

    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        /// <summary>
        /// The handle is ignored, unlike Xamarin.Mac, which wraps the native object at that handle.
        /// </summary>
        public NSObject(IntPtr handle)
        {
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            NSApplication.MainLoop.Post(state => action(), null);
        }

        /// <summary>
        /// Dispose does nothing here, whereas Xamarin.Mac releases the native object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string path)
        {
            RelativePath = path;
        }

        public string RelativePath { get; }
    }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        readonly SortedSet<nuint> indexes;

        public NSIndexSet(IEnumerable<nuint> rows)
        {
            indexes = new SortedSet<nuint>(rows);
        }

        public nuint Count
        {
            get { return (nuint)indexes.Count; }
        }

        public IEnumerator<nuint> GetEnumerator()
        {
            return indexes.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
