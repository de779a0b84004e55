/*
 * Appends an item to an array by copying it into a new array one element longer.
 */
using System.Collections.Generic;
using UnityEngine;
public static class ArrayFunc
{
    public static T[] Add<T>(this T[] target, T item)
    {
        T[] newArray = new T[target.Length + 1];
        target.CopyTo(newArray, 0);
        newArray[target.Length] = item;
        return newArray;
    }
}
