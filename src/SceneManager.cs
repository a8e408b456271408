using UnityEngine;
using System;
using System.Collections;

public class SceneManager : MonoBehaviour {

	public enum Scene {
		Null = 0,
		Intro = 1,
		Main = 2,
        BotBuilder = 3
	};
	
	private Hashtable _sceneTable;
	private Scene _currentScene;
	private Scene _nextScene = Scene.Null;
	private AbstractSceneController _currentSceneController;

	public SceneManager() {
		Hashtable table = new Hashtable();
		table.Add(Scene.Intro, "IntroScene");
		table.Add(Scene.Main, "MainScene");
		table.Add(Scene.BotBuilder, "BotBuilderScene");
		_sceneTable = table;
	}
	
	private static SceneManager _instance;
	
	public static SceneManager Instance {
		get { return _instance; }
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Awake () {
		_instance = this;
		
		//find out what scene we're currently in
		foreach(DictionaryEntry entry in _sceneTable) {
			// Leaves the current scene as Null when the loaded level isn't in the table.
			if(entry.Value.Equals(Application.loadedLevelName)) {
				_currentScene = (Scene)entry.Key;
				break;
			}
		}
		
		//find the scene controller in scene
		GameObject obj = GameObject.FindGameObjectWithTag("SceneObject");
		// A starting level without a SceneObject leaves no controller, as OnLevelWasLoaded does.
		if(null == obj) {
			_currentScene = Scene.Null;
		} else {
			_currentSceneController = obj.GetComponent<AbstractSceneController>();
		}
	}
	
	public void ShowScene(Scene scene) {
		//if there's no scene, just show the new scene.
		if(_currentScene == Scene.Null) {
			ShowNewScene(scene);
		} else if (_currentScene != scene) {
			//if there's a scene already, we wanna move to the new scene
			_nextScene = scene;
			HideScene();
		}
		
	}
	
	private void ShowNewScene(Scene scene) {
		string levelName = (string)_sceneTable[scene];
		
		//reset local variables
		_nextScene = Scene.Null;
		
		_currentScene = scene;
		
		Application.LoadLevel(levelName);
	}
	
	void OnLevelWasLoaded(int level) {
		GameObject obj = GameObject.FindGameObjectWithTag("SceneObject");
		
		//after the scene is loaded, find the new scene controller so that onHideComplete is refereced to the right object.
		if(null == obj) {
			// A loaded level without a SceneObject leaves no controller, and the next ShowScene
			// loads directly.
			_currentSceneController = null;
			_currentScene = Scene.Null;
		} else {
			_currentSceneController = obj.GetComponent<AbstractSceneController>();
			_currentSceneController.ShowScene();
		}
	}
	
	private void HideScene() {
		// Subscribe before hiding, since a controller may raise HideComplete synchronously inside
		// HideScene.
		_currentSceneController.HideComplete += OnSceneHideComplete;
		_currentSceneController.HideScene();
	}
	
	
	void OnSceneHideComplete(object sender, EventArgs e) {
		_currentSceneController.HideComplete -= OnSceneHideComplete;
		
		//If there's a scene to go to next, find it and show it.
		if(Scene.Null != _nextScene) {
			ShowNewScene(_nextScene);
		}
	}
}
