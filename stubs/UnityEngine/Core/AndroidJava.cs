// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (the JNI bridge): they run only on Android, so here they are plain objects whose calls do nothing and return default values.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public T Get<T>(string fieldName) { return default(T); }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
