/*
 * Nests a dictionary per outer key; the indexer adds and stores an empty inner dictionary for any
 * unseen key, while the two-key ContainsKey check adds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> {
    public new Dictionary<T2, T3> this[T1 key] {
        get {
            if (!ContainsKey(key)) {
                Add(key, new Dictionary<T2, T3>());
            }

            TryGetValue(key, out var result);
            return result;
        }
    }
    
    public bool ContainsKey(T1 key1, T2 key2) {
        TryGetValue(key1, out var result);
        if (result == null) return false;
        return result.ContainsKey(key2);
    }
}
