/*
 * Contract for menu screens that are entered, processed against a MenuStack, and exited.
 */
using UnityEngine;

public interface IScreen {

	// Public functions
	#region public functions

	void Process(MenuStack stack);
    void OnEnter();
    void OnExit();

	#endregion
}
