/*
 * Holds one named option with a string value and, optionally, a list of allowed values. IsList is
 * true only when that list is non-empty, and ValuesList exposes it read-only. Value is never
 * checked against the list.
 */
using System;
using System.Collections.Generic;

namespace DASY
{
    class AlgorithmOption
    {
        #region Constructors

        /// <summary>
        /// A null or empty name throws ArgumentException, but only after all three fields have been
        /// assigned.
        /// </summary>
        public AlgorithmOption(string name, string defaultValue)
        {
            this.name = name;
            Value = defaultValue;
            valuesList = new List<string>();

            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("Option name can not be empty.");
        }

        public AlgorithmOption(string name, string defaultValue, IEnumerable<string> valuesList)
            : this(name, defaultValue)
        {
            // An empty sequence leaves IsList false, the same as the two-argument constructor.
            this.valuesList.AddRange(valuesList);
        }

        #endregion

        #region Public properties

        public bool IsList
        {
            get { return valuesList.Count > 0; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Value { get; set; }

        public IEnumerable<string> ValuesList
        {
            get { return valuesList.AsReadOnly(); }
        }

        #endregion

        #region Private fields

        private readonly string name;
        private readonly List<string> valuesList;

        #endregion
    }
}
