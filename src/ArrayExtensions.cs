/*
 * Array helpers: SubArray copies length elements starting at index into a new array, and Populate
 * assigns one value to every slot.
 */
using UnityEngine;

public static class ArrayExtensions
{
        public static T[] SubArray<T>(this T[] data, int index, int length) 
        {
                T[] result = new T[length];
                System.Array.Copy(data, index, result, 0, length);
                return result;
        }

        public static void Populate<T>(this T[] data, T value)
        {
               for(var i=0; i<data.Length; i++)
                        data[i] = value; 
        }
}
