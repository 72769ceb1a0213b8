/*
 * Returns the first element of a list without LINQ. It throws on a null list and returns the
 * type's default value when the list is empty.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
static class ListHelper
{
    internal static T FirstOrDefault<T>(List<T> list)
    {
         if (list == null)
         {
             throw new ArgumentNullException();
         }
         
         if (list.Count > 0)
         {
             return list[0];
         }

         return default(T);
    }
}
