namespace Fenlalio.CommonLibrary.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// Entities read together.
    /// </summary>
    public class EntityList<T> : List<T>
    {
    }
}
