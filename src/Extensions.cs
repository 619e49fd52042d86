/*
 * Provides generic helpers: stepping an enum value to the next declared value with wrap-around,
 * copying a slice of an array, and invoking an event handler only when it has subscribers.
 */
using System;

namespace FlowInspector3
{
    public static class Extensions
    {
        public static T Next<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));

            T[] Arr = (T[])Enum.GetValues(src.GetType());
            // The result follows the order of Enum.GetValues. With values A, B, C, Next of C finds
            // index 2, so j is 3, which equals the length and wraps to A.
            int j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length == j) ? Arr[0] : Arr[j];
        }
        public static T[] SubArray<T>(this T[] array, int offset, int length)
        {
            T[] result = new T[length];
            // Array.Copy throws if offset plus length goes past the source array.
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
