/*
 * Declares named, non-generic subclasses of List and Dictionary for fixed element types, plus the
 * generic PList and PDict. None of them adds members; each only names a closed collection type.
 */
using System.Collections.Generic;
namespace P
{
    //lists
    public class PList<T> : List<T> { };
    //dictionaries
    public class PDict<T, TV> : Dictionary<T, TV> { };

    public class ListInt : List<int> { }
    public class ListFloat : List<float> { }
    public class ListString : List<string> { }
    public class ListBool : List<bool> { }

    public class DictII : Dictionary<int, int> { }
    public class DictIS : Dictionary<int, string> { }
    public class DictIB : Dictionary<int, bool> { }
    public class DictIF : Dictionary<int, float> { }
    
    public class DictSS : Dictionary<string, string> { }
    public class DictSI : Dictionary<string, int> { }
    public class DictSB : Dictionary<string, bool> { }
    public class DictSF : Dictionary<string, float> { }
}
