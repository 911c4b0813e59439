using UnityEngine;

public class dragTest : MonoBehaviour {

	/// <summary>
	/// This int is the drag payload, so the drop cast to int depends on it.
	/// </summary>
	public int Number; // A number whose value will be passed from the draggable to the droppable

	// Receives notification of when a drag event begins on this control
	public void OnDragStart( dfControl control, dfDragEventArgs args )
	{
		// Perform a Drag/Drop operation using the specified data
		args.State = dfDragDropState.Dragging;
		args.Data = this.Number;
		
		// Flag the event as "handled" so that its parent does not
		// also receive the notification.
		args.Use();
	}

	// Receives notification that the control can accept the 
	// data that is being dropped on it. This method should be used to 
	// validate the data and to perform the actual drop operation.
	//
	// If this method does not call args.Use() on the event, then the 
	// drag/drop operation will be cancelled and the drop operation will
	// not be performed.
	public void OnDragDrop( dfControl control, dfDragEventArgs args )
	{
		print ("minchione arrivau");
		// Classic validation, in this case using a simple cast operation
		// When using anonymous objects, type identification is a bit more
		// involved, but doable.
		int transferedValue = (int) args.Data;
		Debug.Log( "Number dropped! Number was: " + transferedValue );

		// Set the state to "dropped" to instruct the control framework
		// that the drop operation was successful
		args.State = dfDragDropState.Dropped;

		// Flag the event as "handled" so that its parent does not
		// also receive the notification.  This also cancels the 
		// drag/drop operation.
		args.Use();
	}


}
