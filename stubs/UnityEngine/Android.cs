// Stand-in for the engine's Java bridge (AndroidJavaObject, AndroidJavaClass) as it behaves off Android.
//
// This is not Android: there is no Java VM to reach. As the engine does on other platforms, making a Java
// object or class fails with an exception, so nothing here ever answers for Java. The game's own code then
// takes its non-Android path where it has one: GSYS.eulaInit catches the exception and keeps eulaAndroid null,
// so eulaCheck stays false (never accepted) and eulaVer stays "". Callers without a guard (FirebaseMessaging
// almOn/almOff, gameSystem.get_banner_height, priritecEulaUnity) get the exception.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal static Exception NoJava(string what)
		{
			return new Exception("JNI: no Java VM on this platform (" + Application.platform + "); cannot reach " + what);
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			throw NoJava(className);
		}

		// For AndroidJavaClass, which fails in its own constructor.
		internal AndroidJavaObject()
		{
		}

		public void Call(string methodName, params object[] args) { throw NoJava(methodName); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NoJava(methodName); }
		public void CallStatic(string methodName, params object[] args) { throw NoJava(methodName); }
		public FieldType Get<FieldType>(string fieldName) { throw NoJava(fieldName); }
		public FieldType GetStatic<FieldType>(string fieldName) { throw NoJava(fieldName); }

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			throw NoJava(className);
		}
	}
}
