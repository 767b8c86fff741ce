/*
 * Keeps items in a list and a string-keyed dictionary side by side, so an item can be found by key
 * or by position, and enumeration follows list order. Add, Remove, Clear and the string indexer
 * update both stores, while Sort and the positional indexer change only the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// List of T objects whose elements are also referenced in a Dictionary
/// for better performance
/// </summary>
public class IndexedList<T> : IEnumerable<T>
{
    public IndexedList()
    {
    }

    #region Operations
    /// <summary>
    /// A duplicate key throws ArgumentException and leaves both stores unchanged; the same item may
    /// still be added under another key.
    /// </summary>
    public void Add(string key, T itemToAdd)
    {
        if (!_dictionary.ContainsKey(key))
        {
            _dictionary[key] = itemToAdd;
            _list.Add(itemToAdd);
        }
        else
        {
            throw new ArgumentException("Item with the same key has already been added. Key: " + key);
        }
    }

    public Boolean Remove(string key)
    {
        if (!_dictionary.ContainsKey(key))
            return false;

        var removedItem = _dictionary[key];

        _dictionary.Remove(key);
        // List.Remove drops the first element equal to the item, so an item stored under two keys
        // loses its earlier list slot.
        _list.Remove(removedItem);

        return true;
    }

    public T Find(Predicate<T> p)
    {
        return _list.Find(p);
    }

    public int IndexOf(T element)
    {
        return _list.IndexOf(element);
    }

    public bool ContainsKey(string key)
    {
        return _dictionary.ContainsKey(key);
    }

    public bool TryGetValue(string key, out T result)
    {
        return _dictionary.TryGetValue(key, out result);
    }

    /// <summary>
    /// Delegates to the Dictionary extension in MyExtensions and returns defaultReturn when the key
    /// is absent.
    /// </summary>
    public T TryGetValueWithDefaultReturn(string key, T defaultReturn = default(T))
    {
        return _dictionary.TryGetValueWithDefaultReturn(key, defaultReturn);
    }

    public void Clear()
    {
        _list.Clear();
        _dictionary.Clear();
    }
    #endregion


    //Indexers
    public T this[string key] 
    {
        get { return _dictionary[key]; }
        set
        {
            // A new key appends to the list; an existing key replaces its item in place in both.
            if(!_dictionary.ContainsKey(key))
                _list.Add(value);
            else
                _list[_list.IndexOf(_dictionary[key])] = value;
            // This runs last because the else branch reads the old item through the dictionary to
            // find its slot in the list.
            _dictionary[key] = value;
        }
    }

    public T this[int i]
    {
        get { return _list[i]; }
        set
        {
            _list[i] = value;
        }
    }

    //Properties
    public int Count
    {
        get { return _list.Count; }
    }

    public System.Boolean IsFixedSize
    {
        get { return ((IList)_list).IsFixedSize; }
    }

    public System.Boolean IsReadOnly
    {
        get { return ((IList)_list).IsReadOnly; }
    }

    public System.Boolean IsSynchronized
    {
        get { return ((IList)_list).IsSynchronized; }
    }

    public System.Object SyncRoot
    {
        get { return ((IList)_list).SyncRoot; }
    }

    //Variables
    private List<T> _list = new List<T>();
    private Dictionary<string, T> _dictionary = new Dictionary<string, T>();


    //IEnumerator<T>
    public IEnumerator<T> GetEnumerator()
    {
        // Yields items in list order, which is insertion order until Sort is called.
        return _list.GetEnumerator() as IEnumerator<T>;
    }

    //IEnumerator
    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator() as IEnumerator;
    }

    public void Sort(Comparison<T> comparison)
    {
        // Only the list is reordered, so key lookups return the same items while positions and
        // IndexOf results change.
        _list.Sort(comparison);
    }
}
