/*
 * Keeps the first App object alive across scene loads and sets the frame rate, quality and input
 * settings. Start then initializes the data and service singletons in order and loads the Logo
 * scene.
 */
using UnityEngine;

public class App : MonoBehaviour
{
	//===========================================================================================
	public static App instance;

	//===========================================================================================
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);	
		}
		else
		{
			// A duplicate is destroyed immediately, but the settings below still run for it.
			DestroyImmediate(gameObject);
		}

		//---
		Application.targetFrameRate = 60;
		Application.runInBackground = true;
		Input.multiTouchEnabled = false;
		QualitySettings.vSyncCount = 0;
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);

		//---
		DG.Tweening.DOTween.Init();
	}
	
	//-------------------------------------------------------------------------------------------
	void Start()
	{
		Localizing.Init();
		Info.Init();
		Profile.Init();
		FirebaseManager.Init();
		SoundManager.Init();

		ScenesManager.LoadScene("Logo", MyUtils.HexToColor("fff7f7"));
	}
}
