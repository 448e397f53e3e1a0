/*
 * Returns the device language as a string, taken from the Java default locale on Android and from
 * Unity's detected system language on other non-iPhone platforms.
 */
using UnityEngine;

public class LanguagePlugin{
	public LanguagePlugin(){
	}
	
	public static string GetSystemCurrentLanguage(){
		string systemLanguage=string.Empty;
		if(Application.platform == RuntimePlatform.IPhonePlayer){
		}
		// if android platform
		else if(Application.platform == RuntimePlatform.Android){
			// get device locale from java.util.Locale
			using(AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale")){
				using(AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault")){
					// Locale.toString gives codes such as "en_US".
					systemLanguage = defaultLocale.Call<string>("toString");
				}
			}
		}else{
			// This gives an enum name such as "English", a different format from the Android code.
			systemLanguage = Application.systemLanguage.ToString();
		}
		return systemLanguage;
	}
}
