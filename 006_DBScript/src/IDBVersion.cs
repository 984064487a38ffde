/*
 * Each version class returns its scripts as tuples of a number, a version label and SQL text.
 */
using System;
using System.Collections.Generic;

namespace DBScript
{
    public interface IDBVersion
    {
        List<Tuple<Int32, String, String>> scriptList();
    }
}
