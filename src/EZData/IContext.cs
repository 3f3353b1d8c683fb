namespace EZData
{
    /// <summary>
    /// Interface for context that provides shared scope for properties, collections, and commands.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Finds a command by referencing path within the scope of the given binding.
        /// </summary>
        /// <param name="path">Reference path of a command.</param>
        /// <param name="binding">The target binding requesting the search.</param>
        /// <returns>The command delegate.</returns>
        System.Delegate FindCommand(string path, IBinding binding);

        /// <summary>
        /// Finds a property by referencing path within the scope of the given binding.
        /// </summary>
        /// <typeparam name="T">Value type of the property.</typeparam>
        /// <param name="path">Reference path of a property.</param>
        /// <param name="binding">The target binding requesting the search.</param>
        /// <returns>The property object.</returns>
        Property<T> FindProperty<T>(string path, IBinding binding);


        /// <summary>
        /// Finds a property with System.Enum type by referencing path
        /// within the scope of the given binding.
        /// </summary>
        /// <param name="path">Reference path of a property.</param>
        /// <param name="binding">The target binding requesting the search.</param>
        /// <returns>The property object.</returns>
        Property<int> FindEnumProperty(string path, IBinding binding);

        /// <summary>
        /// Finds a collection by referencing path within the scope of the given binding.
        /// </summary>
        /// <param name="path">Reference path of a collection.</param>
        /// <param name="binding">The target binding requesting the search.</param>
        /// <returns>The collection object.</returns>
        Collection FindCollection(string path, IBinding binding);
    }
}
