/*
 * Splits an argument string such as "/a=1/b=2" into key/value pairs held in a SortedList, using
 * '/' and '=' unless other separators are given. Parsing runs once in the constructor. After that,
 * values are read and changed by key and written back out as one string in sorted key order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace RalraTor.OrgChart.Visio.View {
	public class ArgumentParser {
		#region Fields
		protected string _args;
		protected char _majorSeparator;
		protected char _minorSeparator;
		private SortedList<string, string> _keyValuePairs;
		#endregion //Fields

		#region Ctors
        public ArgumentParser(string argumentString)
        {
            _args = argumentString;
            _majorSeparator = '/';
            _minorSeparator = '=';
            _parse(_args);
        }
        public ArgumentParser(string argumentString, char majorSeparator, char minorSeparator) {
			_args = argumentString;
			_majorSeparator = majorSeparator;
			_minorSeparator = minorSeparator;
			_parse(_args);
		} 
		#endregion //Ctors

		#region Properties
		public IList<string> Keys {
			get { return _keyValuePairs.Keys; }
		}

		#endregion //Properties

		#region Public Methods

		public void SetValue(string key, string val) {
			_setValue(key, val);
		}

		/// <summary>
		/// Lookup is exact, so a key must already be lower case to match parsed keys; a missing key
		/// yields string.Empty.
		/// </summary>
		public string GetValue(string key) {
			return _getValue(key);
		}

		/// <summary>
		/// Rebuilds the string in sorted key order, so "/B=2/a=1" comes back as "a=1/b=2".
		/// </summary>
		public string ToList() {
			List<string> items = new List<string>();
			foreach (string key in _keyValuePairs.Keys) {
				items.Add(key + _minorSeparator + _keyValuePairs[key]);
			}
			return string.Join(_majorSeparator.ToString(), items.ToArray());
		}
		#endregion //Public Methods

		#region Private Methods
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			foreach (string key in _keyValuePairs.Keys) {
				sb.AppendLine(key + ">>>" + _keyValuePairs[key]);
			}
			return sb.ToString();
		}

		protected string _getValue(string key) {
			if (_keyValuePairs.ContainsKey(key)) {
				return _keyValuePairs[key];
			}
			return string.Empty;
		}

		/// <summary>
		/// Parse the string arguments into a collection of keyValue objects
		/// </summary>
		/// <param name="args"></param>
		protected void  _parse(string args) {
			_keyValuePairs = new SortedList<string, string>();
			// A null string throws here. For " /Name = X / bad / x=1=2", the empty item is
			// skipped, "name" maps to "X", and "bad" and "x=1=2" are dropped because they do not
			// split into exactly two parts.
			string[] majors = args.Split(_majorSeparator);
			foreach (string s in majors) {
				string item = s.Trim();
				if (item.Length > 0) {
					string[] minors = item.Split(_minorSeparator);
					if (minors.Length == 2) {
						string key = minors[0].Trim().ToLower(CultureInfo.CurrentCulture);
						string val = minors[1].Trim();
						// When a key repeats, the first value is kept.
						if (!_keyValuePairs.ContainsKey(key)) {
							_keyValuePairs.Add(key, val);
						}
					}
				}
			}
		}


		/// <summary>
		/// Unlike _parse, this does not lower-case the key, and it replaces any existing value.
		/// </summary>
		protected void _setValue(string key, string val) {
			if (_keyValuePairs.ContainsKey(key)) {
				_keyValuePairs[key] = val;
			} else {
				_keyValuePairs.Add(key, val);
			}
		} 
		#endregion //Private Methods
	}
}
