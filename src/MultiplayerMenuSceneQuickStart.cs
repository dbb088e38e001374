public class MultiplayerMenuSceneQuickStart: MultiplayerMenuScene{
	
	/// <summary>
	/// Opens the waiting screen straight away when the object is constructed.
	/// </summary>
	public MultiplayerMenuSceneQuickStart(){
		StartHordeDirect();
	}
}
