/*
 * Where a store loads from or saves to: its local file only, its cloud slot only, or both (the
 * local file first).
 */
public enum DataProcessType
{
	LocalOnly,
	CloudOnly,
	Both
}
