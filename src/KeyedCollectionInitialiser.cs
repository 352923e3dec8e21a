/*
 * KeyedCollection that takes its key extraction as a delegate at construction, so a keyed
 * collection needs no subclass per item type.
 */
using System;
using System.Collections.ObjectModel;

public class KeyedCollectionInitialiser<TKey, TItem> : KeyedCollection<TKey, TItem>
{
    private Func<TItem, TKey> _getKeyForItemDelegate;

    public KeyedCollectionInitialiser(Func<TItem, TKey> getKeyForItemDelegate)
    {
        // A missing delegate fails here rather than on the first Add.
        if (getKeyForItemDelegate == null)
            throw new ArgumentNullException("Delegate passed can't be null!");

        _getKeyForItemDelegate = getKeyForItemDelegate;
    }

    protected override TKey GetKeyForItem(TItem item)
    {
        return _getKeyForItemDelegate(item);
    }
}
