/// <summary>
/// Why the model's work group changed, as told to the Model.WorkGroupChanged listeners.
/// </summary>
public enum E_ChangeWG_Reason
{
	Undefined,
	// Parts were joined that a page of the manual may have asked for.
	AddPart,
	// Something new was joined to the work group.
	AddedToWorkGroup,
	// Everything left in the current bag was joined at once.
	AssembleAll,
	// The parts the manual's current page asks for were joined at once.
	AssemblePage,
	// The work group was emptied.
	Clean,
	// The player dropped a dragged group onto its place.
	Drag,
	// The work group was rebuilt from a save.
	Load,
	// The box handed the work group of its current bag over.
	SetCurrentBag
}
