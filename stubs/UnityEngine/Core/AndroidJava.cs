<<<<<<< HEAD
// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (the Java bridge): there is no Java VM here, so calls are logged; a Java object asked for is a new blank one, any other answer is the type's default.
=======
// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (the JNI bridge): they run only on Android, so here they are plain objects whose calls do nothing and return default values.
>>>>>>> restfix
namespace UnityEngine
{
	public class AndroidJavaObject
	{
<<<<<<< HEAD
		private readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(methodName);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		private T Answer<T>(string member)
		{
			Debug.Log("[AndroidJava stand-in] " + _className + "." + member);
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(_className + "." + member);
			}
			return default(T);
		}
=======
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public T Get<T>(string fieldName) { return default(T); }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
>>>>>>> restfix
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
<<<<<<< HEAD
		public AndroidJavaClass(string className) : base(className)
		{
		}
=======
		public AndroidJavaClass(string className) : base(className) { }
>>>>>>> restfix
	}
}
