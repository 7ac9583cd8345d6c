/*
 * Keeps typed player settings in front of SecurityPlayerPrefs, with one static read cache per
 * value type and per-key change handlers. Each Get method answers from its cache and goes to
 * SecurityPlayerPrefs only on a miss. Each Set method writes to SecurityPlayerPrefs, then updates
 * the cache, then runs the handlers registered for that key. The nested classes bind a fixed key,
 * or a format pattern indexed by an integer, to these static methods. All of this state is static,
 * so every caller shares the same caches and handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes; 
using System.Security.Cryptography;
using System.Text;


public class UserDataManager 
{
    public delegate void OnValueChanged(object value);    
	public delegate void OnIntValueChanged(int value);
	public delegate void OnFloatValueChanged(float value);
	public delegate void OnDoubleValueChanged(double value);
	public const string KEY_UNIQUE_ID = "soldefen_unique_id";

    /// <summary>
    /// Cached values are held in the ObscuredTypes wrappers and converted back to plain types when
    /// read. A key stays cached until Invalidate, ClearCache or Reset removes it.
    /// </summary>
    static Dictionary<string, ObscuredBool> cacheBool = new Dictionary<string, ObscuredBool>();    
	static Dictionary<string, ObscuredInt> cacheInt = new Dictionary<string, ObscuredInt>();
	static Dictionary<string, ObscuredLong> cacheLong = new Dictionary<string, ObscuredLong>();
	
	static Dictionary<string, ObscuredString> cacheString = new Dictionary<string, ObscuredString>();	
	static Dictionary<string, ObscuredFloat> cacheFloat = new Dictionary<string, ObscuredFloat>();	
	static Dictionary<string, ObscuredDouble> cacheDouble = new Dictionary<string, ObscuredDouble>();

    /// <summary>
    /// Base for the key-bound wrappers: key is a composite format pattern that GetKey fills with an
    /// integer index.
    /// </summary>
    public class _Object
    {
        public string key;
        Dictionary<int, string> keys = new Dictionary<int, string>();

        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// Builds each index's key once with string.Format and reuses it afterwards. For example,
        /// the pattern "level_{0}" with index 3 gives "level_3". A pattern without "{0}" maps every
        /// index to the same unchanged key.
        /// </summary>
        public string GetKey(int index)
        {
            if (!keys.ContainsKey(index))
            {
                keys.Add(index, string.Format(key, index));
            }

            return keys[index];
        }
    }
	

    /// <summary>
    /// Unlike the indexed wrappers, Value passes key to GetInt as it is, without formatting.
    /// </summary>
    public class Int : _Object
    {
        public int DefaultValue;

        public Int(string key, int defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        public int Value
        {
            get 
            {
                // DefaultValue only matters on the first read of this key. After that the cached
                // value is returned, whatever default is given.
                return UserDataManager.GetInt(key, DefaultValue);
            }

            set
            {
                UserDataManager.SetInt(key, value);
            }
        }        
    }
	
	public class _Int : _Object
    {
        public int DefaultValue;

        public _Int(string key, int defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Each index is a separate stored int under its own formatted key, so the indices share
        /// nothing but the pattern.
        /// </summary>
        public int this[int index]
        {
            get 
            {
                return UserDataManager.GetInt(GetKey(index), DefaultValue);
            }

            set
            {
                UserDataManager.SetInt(GetKey(index), value);
            }
        }        
    }	
	
	public class _Long : _Object
    {
        public long DefaultValue;

        public _Long(string key, long defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Reads go through GetLong, which parses the stored string, and writes go through SetLong.
        /// </summary>
        public long this[int index]
        {
            get 
            {
                return UserDataManager.GetLong(GetKey(index), DefaultValue);
            }

            set
            {
                UserDataManager.SetLong(GetKey(index), value);
            }
        }        
    }
	
	public class _Float : _Object
    {
        public float DefaultValue;

        public _Float(string key, float defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }		

        public float this[int index]
        {
            get 
            {
                return UserDataManager.GetFloat(GetKey(index), DefaultValue);                
            }

            set
            {
                UserDataManager.SetFloat(GetKey(index), value);
            }
        }        
    }
	
	public class _Double : _Object
    {
        public double DefaultValue;

        public _Double(string key, double defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }
		
        public double this[int index]
        {
            get 
            {
                return UserDataManager.GetDouble(GetKey(index), DefaultValue);                
            }

            set
            {
                UserDataManager.SetDouble(GetKey(index), value);
            }
        }        
    }	
	
	public class _Bool : _Object
    {
        public bool DefaultValue;

        public _Bool(string key, bool defaultValue = false)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        public bool this[int index]
        {
            get 
            {
                return UserDataManager.GetBool(GetKey(index), DefaultValue);
            }

            set
            {                
                UserDataManager.SetBool(GetKey(index), value);
            }
        }        
    }
	
    /// <summary>
    /// Grid of flags: the outer index picks a _Bool row, and that row's own indexer picks the
    /// column.
    /// </summary>
    public class _Bool2D : _Object
    {
        int size = 0;
        List<_Bool> list = new List<_Bool>();

        public _Bool2D(string key)
        {
            this.key = key;            
        }

        public _Bool this[int index]
        {
            get
            {
                // Rows are created lazily up to the requested index, and each row gets key + "_" +
                // a two-digit row number. For example, the pattern "stage{0}" with row 2 gives
                // "stage{0}_02", and column 5 of that row then formats to "stage5_02". From row
                // 100 on, the number has three digits. A negative index skips the loop, and
                // list[index] throws ArgumentOutOfRangeException.
                while (size <= index)
                {
                    list.Add(new _Bool(key + "_" + size.ToString("00"), false));
                    size++;
                }

                return list[index];
            }
        }
    }


	/// <summary>
	/// Reads the stored ID on every call and only builds a new one when that read is empty. The ID
	/// is the system language name followed by three hex numbers with no separators: seconds since
	/// the epoch base, Time.time in microseconds, and a random number below 1000000000. For example,
	/// 1700000000 seconds and Time.time of 2.5 give "6553F100" and "2625A0".
	/// </summary>
	public static string GetUniqueID()
	{
		// The static field is overwritten on every call, so a cleared or reset store yields a
		// freshly generated ID on the next call.
		uniqueID = GetString(KEY_UNIQUE_ID, string.Empty);

		if(uniqueID.Length == 0)
		{
			System.Random random = new System.Random();

			DateTime epoch = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		    double unixTime = (DateTime.UtcNow - epoch).TotalSeconds;

			uniqueID += Application.systemLanguage;
			uniqueID += string.Format("{0:X}", Convert.ToInt32(unixTime));
			// Convert.ToInt64 rounds rather than truncates; it does not overflow at any play time.
			uniqueID += string.Format("{0:X}", Convert.ToInt64(Time.time * 1000000));
			uniqueID += string.Format("{0:X}", random.Next(1000000000));

			Debug.Log("Generated Unique ID: " + uniqueID);

			// Only this path calls SecurityPlayerPrefs.Save; the other Set methods in this class
			// do not.
			UserDataManager.SetString(KEY_UNIQUE_ID, uniqueID);
		    SecurityPlayerPrefs.Save();
		}

		return uniqueID;
	}

    static string uniqueID = null;
	
	/// <summary>
	/// Reloads the key only in the caches that already held it. The reload uses the overloads
	/// without a default, so the fallback is 0, false or "". For example, a key first cached by
	/// GetInt(key, 5) with nothing stored comes back as 0 after Invalidate.
	/// </summary>
	public static void Invalidate(string key)
	{
		if (cacheBool.ContainsKey(key))
		{
			cacheBool.Remove(key);
			GetBool (key);
		}
		
		if (cacheInt.ContainsKey(key))
		{
			cacheInt.Remove(key);
			GetInt (key); 
		}
		
		if (cacheLong.ContainsKey(key))
		{
			cacheLong.Remove(key);
			GetLong (key);
		}
		
		if (cacheString.ContainsKey(key))
		{
			cacheString.Remove(key);
			GetString (key);
		}
		
		if (cacheFloat.ContainsKey(key))
		{
			cacheFloat.Remove(key);
			GetFloat (key);
		}
		
		if (cacheDouble.ContainsKey(key))
		{
			cacheDouble.Remove(key);
			GetDouble (key);
		}
	}

    /// <summary>
    /// Values are not lost: each key is read again from SecurityPlayerPrefs on its next Get.
    /// </summary>
    public static void ClearCache()
    {
        cacheBool.Clear();
        cacheInt.Clear();
        cacheLong.Clear();
        cacheString.Clear();
        cacheFloat.Clear();
        cacheDouble.Clear();
    }

    /// <summary>
    /// The untyped handlers fire for every Set method. The typed maps below fire only for int,
    /// float and double, so handlers for string, bool and long keys must be registered here.
    /// </summary>
    static Dictionary<string, OnValueChanged> callbacks = new Dictionary<string, OnValueChanged>();

    static Dictionary<string, OnIntValueChanged> callbacksInt = new Dictionary<string, OnIntValueChanged>();
    static Dictionary<string, OnFloatValueChanged> callbacksFloat = new Dictionary<string, OnFloatValueChanged>();
    static Dictionary<string, OnDoubleValueChanged> callbacksDouble = new Dictionary<string, OnDoubleValueChanged>();

    public static void ClearCallback()
    {
        callbacks.Clear();

        callbacksInt.Clear();
        callbacksFloat.Clear();
        callbacksDouble.Clear();
    }

    /// <summary>
    /// Order matters: handlers are cleared before the deletes, and the deletes cover both
    /// SecurityPlayerPrefs and the plain PlayerPrefs store.
    /// </summary>
    public static void Reset()
    {
        ClearCache();
        ClearCallback();

        SecurityPlayerPrefs.DeleteAll();
		PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// A null entry is added first so the += can combine onto it. Adding the same handler twice
    /// makes it run twice.
    /// </summary>
    public static void AddValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
            callbacks.Add(key, null);

        callbacks[key] += callback;
    }

    /// <summary>
    /// Removing the last handler can leave a null entry in place; Callback skips null entries.
    /// </summary>
    public static void RemoveValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
            return;

        callbacks[key] -= callback;
    }

    /// <summary>
    /// Replaces every handler already registered for the key. Passing null silences the key.
    /// </summary>
    public static void SetValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
            callbacks.Add(key, null);

        callbacks[key] = callback;
    }

    /// <summary>
    /// Runs before the typed callback in each Set. The value is boxed, so a handler must cast it
    /// back to the stored type.
    /// </summary>
    static void Callback(string key, object value)
    {   
        if (callbacks.ContainsKey(key) && callbacks[key] != null)
        {
            callbacks[key](value);
        }
    }

    public static void AddIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
            callbacksInt.Add(key, null);

        callbacksInt[key] += callback;
    }

    public static void RemoveIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
            return;

        callbacksInt[key] -= callback;
    }

    public static void SetIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
            callbacksInt.Add(key, null);

        callbacksInt[key] = callback;
    }

    static void CallbackInt(string key, int value)
    {
        if (callbacksInt.ContainsKey(key) && callbacksInt[key] != null)
        {
            callbacksInt[key](value);
        }
    }

    public static void AddFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
            callbacksFloat.Add(key, null);

        callbacksFloat[key] += callback;
    }

    public static void RemoveFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
            return;

        callbacksFloat[key] -= callback;
    }

    public static void SetFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
            callbacksFloat.Add(key, null);

        callbacksFloat[key] = callback;
    }

    static void CallbackFloat(string key, float value)
    {
        if (callbacksFloat.ContainsKey(key) && callbacksFloat[key] != null)
        {
            callbacksFloat[key](value);
        }
    }

    public static void AddDoubleValueChangedHandler(string key, OnDoubleValueChanged callback)
    {
        if (!callbacksDouble.ContainsKey(key))
            callbacksDouble.Add(key, null);

        callbacksDouble[key] += callback;
    }

    public static void RemoveDoubleValueChangedHandler(string key, OnDoubleValueChanged callback)
    {
        if (!callbacksDouble.ContainsKey(key))
            return;

        callbacksDouble[key] -= callback;
    }

    public static void SetDoubleValueChangedHandler(string key, OnDoubleValueChanged callback)
    {
        if (!callbacksDouble.ContainsKey(key))
            callbacksDouble.Add(key, null);

        callbacksDouble[key] = callback;
    }

    static void CallbackDouble(string key, double value)
    {
        if (callbacksDouble.ContainsKey(key) && callbacksDouble[key] != null)
        {
            callbacksDouble[key](value);
        }
    }

	/// <summary>
	/// The 0 default gets cached on a miss just like any explicit default.
	/// </summary>
	public static int GetInt (string key)
	{
		return GetInt (key, 0);
	}
	
	public static int GetInt (string key, int defaultValue)
	{		
		if (!cacheInt.ContainsKey (key))
		{
			// The default is cached along with stored values, so later calls with a different
			// default still return this first result.
			cacheInt[key] = SecurityPlayerPrefs.GetInt (key, defaultValue);
		}
		
		return (int)cacheInt[key];
	}
	 
	/// <summary>
	/// An exception thrown by a handler reaches the caller only after the value has been stored and
	/// cached.
	/// </summary>
	public static void SetInt (string key, int value)
	{
		SecurityPlayerPrefs.SetInt (key, value);
		cacheInt [key] = value;		

        Callback(key, value);

        CallbackInt(key, value);
	}		
	
	public static float GetFloat (string key)
	{
		return GetFloat (key, 0);
	}
	
	public static float GetFloat (string key, float defaultValue)
	{		
		if (!cacheFloat.ContainsKey (key))
		{
			cacheFloat[key] = SecurityPlayerPrefs.GetFloat (key, defaultValue);
		}
		
		return (float)cacheFloat[key];
	}
	 
	public static void SetFloat (string key, float value)
	{
		SecurityPlayerPrefs.SetFloat (key, value);
		cacheFloat [key] = value;		

        Callback(key, value);

        CallbackFloat(key, value);
	}	
	
	public static string GetString (string key)
	{
		return GetString (key, "");
	}
	
	public static string GetString (string key, string defaultValue)
	{		
		if (!cacheString.ContainsKey (key))
		{
			cacheString[key] = SecurityPlayerPrefs.GetString (key, defaultValue);
		}
		
		return (string)cacheString[key];
	}
	 
	/// <summary>
	/// Strings notify only the untyped handlers; there is no typed string callback.
	/// </summary>
	public static void SetString (string key, string value)
	{
		SecurityPlayerPrefs.SetString (key, value);
		cacheString [key] = value;		

        Callback(key, value);
	}	
	
	public static bool GetBool (string key)
	{		
		return GetBool (key, false);
	}
	
	/// <summary>
	/// Bools are stored as ints. Only a stored 1 reads as true, and every other int reads as false.
	/// </summary>
	public static bool GetBool (string key, bool defaultValue)
	{		
		if (!cacheBool.ContainsKey (key))
		{	
			cacheBool[key] = SecurityPlayerPrefs.GetInt (key, (defaultValue ? 1 : 0)) == 1;
		}
		
		return (bool)cacheBool[key];
	}
	
	/// <summary>
	/// Only the untyped handlers are notified for bools.
	/// </summary>
	public static void SetBool (string key, bool value)
	{
		SecurityPlayerPrefs.SetInt (key, value ? 1 : 0);
		cacheBool [key] = value;		

        Callback(key, value);
	}		
	
	public static long GetLong (string key)
	{
		return GetLong (key, 0);
	}
	
	// PlayerPrefs doesn't support long directly, we should store the long as string.
	// http://answers.unity3d.com/questions/35083/any-way-to-serialize-a-long.html#answer-703140
	public static long GetLong (string key, long defaultValue)
	{				
		if (!cacheLong.ContainsKey (key))
		{
			// long.Parse uses the current culture and throws FormatException on a string that is
			// not a number. In that case nothing is cached, so the next read tries the parse
			// again.
			cacheLong[key] = long.Parse(SecurityPlayerPrefs.GetString (key, defaultValue.ToString()));
		}
		
		return (long)cacheLong[key];
	}
	 
	/// <summary>
	/// Stores through SecurityPlayerPrefs.SetLong but reads back through GetString in GetLong. Only
	/// the untyped handlers are notified.
	/// </summary>
	public static void SetLong (string key, long value)
	{
		SecurityPlayerPrefs.SetLong (key, value);
		cacheLong [key] = value;		

        Callback(key, value);
	}	
	
	public static double GetDouble (string key)
	{
		return GetDouble (key, 0.0);
	}
	
	// PlayerPrefs doesn't support double either, so store double as string too.
	// http://answers.unity3d.com/questions/815953/playerprefssetdouble-playerprefsgetdouble.html#answer-816525
	public static double GetDouble (string key, double defaultValue)
	{						
		if (!cacheDouble.ContainsKey (key))
		{
            // Stored in the invariant culture's round-trip form, so any device culture reads it back the same.
            cacheDouble[key] = double.Parse(SecurityPlayerPrefs.GetString(key, defaultValue.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		}
		
		return (double)cacheDouble[key];
	}
	 
	public static void SetDouble (string key, double value)
	{
		// The invariant round-trip string is the same form GetDouble parses, so a value such as
		// 0.1 reads back as the identical double.
		SecurityPlayerPrefs.SetString (key, value.ToString("R", CultureInfo.InvariantCulture));
		cacheDouble [key] = value;		

        Callback(key, value);

        CallbackDouble(key, value);
	}		
}
