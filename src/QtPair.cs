/// <summary>
/// Pairs an AABB3D box with a payload, and the class constraint means data is a reference that can
/// be null.
/// </summary>
internal struct QtPair<T> where T : class
{
	public AABB3D aabb;
	public T data;
}
