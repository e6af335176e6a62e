// Stand-in for the CAD host's database API (the host ships it; no registry serves it):
// only the types and members the add-in calls. No WPF type here: tests build these on any OS.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        public string PathName { get; set; } = string.Empty;
    }

    /// <summary>The open documents.</summary>
    public class DocumentSet : IEnumerable<Document>
    {
        private readonly List<Document> _documents = new List<Document>();

        public bool IsEmpty => _documents.Count == 0;
        public int Size => _documents.Count;

        public bool Insert(Document document)
        {
            if (_documents.Contains(document)) return false;
            _documents.Add(document);
            return true;
        }

        /// <summary>Lets a collection initializer fill the set.</summary>
        public void Add(Document document) => Insert(document);

        public IEnumerator<Document> GetEnumerator() => _documents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet
    {
    }

    /// <summary>An RGB colour of the host (not a WPF colour).</summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}
