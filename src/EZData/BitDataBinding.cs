namespace EZData
{
    public delegate void Command();
    public delegate void ItemInsertDelegate(int position, Context insertedItem);
    public delegate void ItemRemoveDelegate(int position);
    public delegate void ItemsClearDelegate();
    public delegate void ItemsReorderDelegate(int oldPosition, int newPosition);
    public delegate void NotifyPropertyChanged();
    public delegate void SelectionChangeDelegate();
    public delegate void VariableContextChangeDelegate();

    /// <summary>
    /// Represents an object that can participate in a data binding.
    /// </summary>
    public interface IBinding
    {
        /// <summary>
        /// Called when binding context has changed.
        /// </summary>
        void OnContextChange();

        /// <summary>        
        /// Gets list of reference paths that define the binding context. 
        /// Empty reference path represents the root context object.
        /// </summary>
        System.Collections.Generic.IList<string> ReferencedPaths { get; }
    }
}
