/*
 * Small helpers for WinForms code: raising and clearing generic event handlers, lazy sequence
 * building, on-demand creation of fields and dictionary lists, toggling a control's redraw through
 * a native message, and merging one BindingList into another by key. Each method stands alone and
 * none keeps shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static class WinFormsExtensions
{
	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	private static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

	public static void RaiseEventSafely<TEventArgs>(ref EventHandler<TEventArgs> handler, object sender, TEventArgs args) where TEventArgs : EventArgs
	{
		EventHandler<TEventArgs> eventHandler = handler;
		if (eventHandler != null)
		{
			// Each subscriber is invoked separately and its exception swallowed, so one failing
			// handler does not stop the ones after it.
			foreach (EventHandler<TEventArgs> eventHandler2 in eventHandler.GetInvocationList())
			{
				try
				{
					eventHandler2(sender, args);
				}
				catch (Exception)
				{
				}
			}
		}
	}

	public static void ClearEventHandlers<TEventArgs>(ref EventHandler<TEventArgs> handler) where TEventArgs : EventArgs
	{
		while (handler != null)
		{
			EventHandler<TEventArgs> eventHandler = handler;
			// Removes the first invocation entry per pass; three subscribers take three passes
			// before the field becomes null.
			handler = (EventHandler<TEventArgs>)Delegate.Remove(eventHandler, handler.GetInvocationList()[0]);
		}
	}

	public static IEnumerable<T> ConcatSequences<T>(IEnumerable<T>[] sources)
	{
		for (int i = 0; i < sources.Length; i++)
		{
			IEnumerable<T> enumerable = sources[i];
			// Deferred: sources are read only when enumerated, in array order.
			foreach (T item in enumerable)
			{
				yield return item;
			}
		}
	}

	public static IEnumerable<T> ToSingleItemSequence<T>(this T value)
	{
		// A null value yields an empty sequence instead of one null item.
		if (value != null)
		{
			yield return value;
		}
	}

	public static void SetControlRedraw(Control control, bool redraw)
	{
		// wParam is 1 to resume drawing and 0 to suspend it.
		SendMessage(control.Handle, 11u, (!redraw) ? 0u : 1u, 0u);
	}

	public static T GetOrCreate<T>(ref T field, Func<T> factory) where T : new()
	{
		if (field == null)
		{
			field = factory();
		}
		return field;
	}

	public static List<V> GetOrAddList<K, V>(Dictionary<K, List<V>> dictionary, K key)
	{
		List<V> result;
		if (!dictionary.TryGetValue(key, out result))
		{
			result = new List<V>();
			// Storing the new list means later calls for this key return the same instance.
			dictionary[key] = result;
		}
		return result;
	}

	public static IEnumerable<ListViewItem> EnumerateItems(this ListView.ListViewItemCollection items)
	{
		foreach (ListViewItem iteratorVariable1 in items)
		{
			yield return iteratorVariable1;
		}
	}

	public static void SynchronizeWith<T, TKey>(this BindingList<T> target, BindingList<T> source, Func<T, TKey> keySelector, Action<T, T> update)
	{
		// Throws if two target items share a key.
		Dictionary<TKey, T> keyedOriginal = target.ToDictionary(keySelector);
		foreach (T t in source)
		{
			TKey key = keySelector.Invoke(t);
			T original;
			if (keyedOriginal.TryGetValue(key, out original))
			{
				update.Invoke(original, t);
				// Removing the key leaves only unmatched target items, which the loop below
				// deletes; target keys {1,2} and source {2,3} update 2, add 3 and remove 1.
				keyedOriginal.Remove(key);
			}
			else
			{
				target.Add(t);
			}
		}
		foreach (KeyValuePair<TKey, T> keyValuePair in keyedOriginal)
		{
			target.Remove(keyValuePair.Value);
		}
	}
}
