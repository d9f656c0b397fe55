namespace Fenlalio.CommonLibrary.Collections
{
    using System.Collections.Generic;

    /// <summary>
    /// The platform's list.
    /// </summary>
    public class CustomList<T> : List<T>
    {
    }
}
