/// <summary>
/// The kind of a hook, set on each hook prefab in the inspector.
/// </summary>
public enum HookType {
	POINT,
	COMBO,
	JETPACK,
	MISSILE,
	PULLING,
	SECOND_CHANCE,
}
