/// <summary>
/// Physical states a material can be in, including static and plasma.
/// </summary>
public enum MaterialState {
	Solid,
	Liquid,
	Gas,
	Static,
	Plasma,
}
