public class MultiplayerMenuSceneQuickStart: MultiplayerMenuScene{
	
	/// <summary>
	/// Opens the waiting screen straight away when the component starts.
	/// </summary>
	public MultiplayerMenuSceneQuickStart(){
	}

	void Start(){
		StartHordeDirect();
	}
}
