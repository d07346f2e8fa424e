using System;
using System.Collections.Generic;

namespace SydaTia
{
    /// <summary>Ordered list of name/value pairs (values kept as strings).</summary>
    public class FieldList
    {
        /// <summary>
        /// Both lists always have the same length; index i of one belongs to index i of the other.
        /// </summary>
        private readonly List<string> m_names = new List<string>();
        private readonly List<string> m_values = new List<string>();

        public int Count
        {
            get { return m_names.Count; }
        }

        public string this[int index]
        {
            get { return GetField(index); }
            // The value is stored as given, without the null-to-empty conversion of SetField.
            set { m_values[index] = value; }
        }

        public string this[string name]
        {
            get { return GetField(name); }
            set { SetField(name, value); }
        }

        public void AddField(string name, object value)
        {
            // Duplicates are not checked. A second field of the same name is reachable only by
            // index, because name lookups take the first match.
            m_names.Add(name);
            m_values.Add(value == null ? string.Empty : value.ToString());
        }

        public int IndexOf(string name)
        {
            // Names match case-insensitively; the result is -1 when the name is absent.
            return m_names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsAvailable(string name)
        {
            return IndexOf(name) >= 0;
        }

        public string GetField(string name)
        {
            int index = IndexOf(name);
            // A missing field reads as empty, just like an empty one; use IsAvailable to tell them
            // apart.
            return index < 0 ? string.Empty : m_values[index];
        }

        /// <summary>The field of that name when it has a value, else the first filled field whose name begins with it.</summary>
        public string GetBestField(string name)
        {
            // Example: "Name" empty and "Name2" = "x" gives "x"; the loop stops at the first
            // filled match.
            string value = GetField(name);
            for (int i = 0; value.Length == 0 && i < m_names.Count; i++)
            {
                if (m_names[i].StartsWith(name, StringComparison.OrdinalIgnoreCase))
                    value = m_values[i];
            }
            return value;
        }

        public string GetField(int index)
        {
            return m_values[index];
        }

        public string GetFieldName(int index)
        {
            return m_names[index];
        }

        /// <summary>Sets the value of a field, adding the field when it is not in the list.</summary>
        public void SetField(string name, object value)
        {
            int index = IndexOf(name);
            if (index < 0)
                AddField(name, value);
            else
                m_values[index] = value == null ? string.Empty : value.ToString();
        }

        public void RemoveField(string name)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                m_names.RemoveAt(index);
                m_values.RemoveAt(index);
            }
        }

        /// <summary>Takes the field from the other list, or creates it empty when the other list lacks it.</summary>
        public void CopyOrCreate(string name, FieldList from)
        {
            SetField(name, from != null && from.IsAvailable(name) ? from.GetField(name) : string.Empty);
        }

        /// <summary>
        /// Same-named fields are overwritten, and new names are appended in the order of the other
        /// list.
        /// </summary>
        public void Update(FieldList from)
        {
            for (int i = 0; i < from.Count; i++)
                SetField(from.GetFieldName(i), from.GetField(i));
        }

        public void Clear()
        {
            m_names.Clear();
            m_values.Clear();
        }
    }
}
