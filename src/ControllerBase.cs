using UnityEngine;

// --------------------------------------------------------------------------------------------------------------------
// Basic controller class
public abstract class ControllerBase 
{
	/** 
	 * Update contacted hardware and propagate sequential state changes according input.
	 * @inputConsumed [in] Indicates that input was handled by someone higher in chain
		and that event could be followed by other controller or not.
	 * @returns Bool indicates should event be handled by others or not.
	 */
	public abstract bool Update(bool inputConsumed);
}
