/// <summary>
/// The indices under which GameRoot registers the strings that the native library reads; they
/// follow the registration order at start.
/// </summary>
public enum InteropString : uint
{
    element_elevator_default_name = 0,
    buildable_object_drone_transport_name = 1,
}
