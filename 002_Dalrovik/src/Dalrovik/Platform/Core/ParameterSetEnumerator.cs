/*
 * Walks two parallel lists as key/value tuples, pairing the entries at the same position. The
 * index starts at -1, so MoveNext must run before the first read of Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalrovik.Platform.Core
{
	public class ParameterSetEnumerator: IEnumerator<Tuple<string, string>> {

		private List<string> m_keys;
		private List<string> m_values;
		private int m_index = -1;

		/// <summary>
		/// Both lists are kept by reference, and values needs at least as many entries as keys,
		/// because only the key count bounds the walk.
		/// </summary>
		public ParameterSetEnumerator(List<string> keys, List<string> values) {
			m_keys = keys;
			m_values = values;
		}

		object IEnumerator.Current {
			get {
				return Current;
			}
		}

		Tuple<string, string> IEnumerator<Tuple<string, string>>.Current {
			get {
				return Current;
			}
		}
		
		public bool MoveNext() {
			// From -1 the first call reaches 0, and with three keys the fourth call gives 3 and
			// returns false.
			m_index++;
			return (m_index < m_keys.Count);
		}
		
		public void Reset() {
			m_index = -1;
		}
		
		public Tuple<string, string> Current {
			get {
				if (m_index < m_keys.Count) {
					return Tuple.Create(m_keys[m_index], m_values[m_index]);
				}
				throw new System.InvalidOperationException();
			}
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				m_keys = null;			// Drop reference to collection.
				m_values = null;		// Drop reference to collection.
				m_index = -1;
			}
		}
		
		public void Dispose() {
			Dispose(true);
		}
		
		~ParameterSetEnumerator() {
			Dispose(false);
		}
	}
}
