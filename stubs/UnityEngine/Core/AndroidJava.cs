// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (the Java bridge): there is no Java VM here, so calls are logged; a Java object asked for is a new blank one, any other answer is the type's default.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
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
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
