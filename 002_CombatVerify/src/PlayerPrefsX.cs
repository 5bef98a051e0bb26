/*
 * Stores arrays and Vector3 values in PlayerPrefs as single strings and splits them back when
 * read. Numbers and booleans are joined with '|', and strings with a chosen separator, '\n' by
 * default. Setters return false on an empty array or when PlayerPrefs.SetString throws; the int
 * setter instead deletes the key on an empty array and returns true. Getters return an empty array
 * for a missing key, while the overloads with defaults build defaultSize copies of defaultValue;
 * when the key exists, its stored length wins over defaultSize.
 */
using UnityEngine;
using System;
using System.Text;


public static class PlayerPrefsX
{
    public static bool SetVector3(string key, Vector3 vector)
    {
        // Stored as a three-float array, so (1, 2, 3) becomes 1|2|3.
        return PlayerPrefsX.SetFloatArray(key, new float[]
        {
            vector.x,
            vector.y,
            vector.z
        });
    }

    public static Vector3 GetVector3(string key)
    {
        float[] floatArray = PlayerPrefsX.GetFloatArray(key);
        // A missing key gives an empty array and so Vector3.zero; stored values beyond the third
        // are ignored.
        if (floatArray.Length < 3)
        {
            return Vector3.zero;
        }
        return new Vector3(floatArray[0], floatArray[1], floatArray[2]);
    }

    public static bool SetBoolArray(string key, params bool[] boolArray)
    {
        if (boolArray.Length == 0)
        {
            return false;
        }
        StringBuilder stringBuilder = new StringBuilder();
        // Every element but the last is followed by a separator, so n elements give n-1 separators
        // and no trailing one.
        for (int i = 0; i < boolArray.Length - 1; i++)
        {
            // Booleans are written as True or False, which Convert.ToBoolean reads back.
            stringBuilder.Append(boolArray[i]).Append("|");
        }
        stringBuilder.Append(boolArray[boolArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool[] GetBoolArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                '|'
            });
            bool[] array2 = new bool[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array2[i] = Convert.ToBoolean(array[i]);
            }
            return array2;
        }
        return new bool[0];
    }

    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefsX.GetBoolArray(key);
        }
        // Reached only when the key is absent. A defaultSize of 0 gives an empty array, and a
        // negative one throws.
        bool[] array = new bool[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            array[i] = defaultValue;
        }
        return array;
    }

    public static bool SetIntArray(string key, params int[] intArray)
    {
        if (intArray.Length == 0)
        {
            // Because the key is removed, a later GetIntArray returns an empty array rather than
            // an old value.
            PlayerPrefs.DeleteKey(key);
            return true;
        }
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < intArray.Length - 1; i++)
        {
            // For example, {4, 0, -7} is stored as 4|0|-7.
            stringBuilder.Append(intArray[i]).Append("|");
        }
        stringBuilder.Append(intArray[intArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                '|'
            });
            int[] array2 = new int[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array2[i] = Convert.ToInt32(array[i]);
            }
            return array2;
        }
        return new int[0];
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefsX.GetIntArray(key);
        }
        int[] array = new int[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            array[i] = defaultValue;
        }
        return array;
    }

    public static bool SetFloatArray(string key, params float[] floatArray)
    {
        if (floatArray.Length == 0)
        {
            return false;
        }
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < floatArray.Length - 1; i++)
        {
            stringBuilder.Append(floatArray[i]).Append("|");
        }
        stringBuilder.Append(floatArray[floatArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static float[] GetFloatArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                '|'
            });
            float[] array2 = new float[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Floats are written by StringBuilder.Append and read by Convert.ToSingle, both
                // using the current culture's number format.
                array2[i] = Convert.ToSingle(array[i]);
            }
            return array2;
        }
        return new float[0];
    }

    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefsX.GetFloatArray(key);
        }
        float[] array = new float[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            array[i] = defaultValue;
        }
        return array;
    }

    public static bool SetStringArray(string key, char separator, params string[] stringArray)
    {
        if (stringArray.Length == 0)
        {
            return false;
        }
        try
        {
            // string.Join puts the separator only between elements, so an element that itself
            // contains the separator comes back as several elements when read.
            PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool SetStringArray(string key, params string[] stringArray)
    {
        return PlayerPrefsX.SetStringArray(key, '\n', stringArray);
    }

    public static string[] GetStringArray(string key, char separator)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // A stored empty string splits into one empty element, not an empty array.
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                separator
            });
            return array;
        }
        return new string[0];
    }

    public static string[] GetStringArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                '\n'
            });
            return array;
        }
        return new string[0];
    }

    public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] array = PlayerPrefs.GetString(key).Split(new char[]
            {
                separator
            });
            return array;
        }
        string[] array2 = new string[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            array2[i] = defaultValue;
        }
        return array2;
    }

    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        return PlayerPrefsX.GetStringArray(key, '\n', defaultValue, defaultSize);
    }
}
