/*
 * Builds a JSON array in place: New hands an empty list to the fill action and returns it.
 */
using System;
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core
{
    public static class List
    {
        public static List<object> New(Action<List<object>> fill)
        {
            var list = new List<object>();
            fill(list);
            return list;
        }
    }
}
