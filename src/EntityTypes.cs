/// <summary>
/// Entity type ids, the top 8 bits of an entity id (see EntityManager), for the entities that the
/// managed code asks about. The native library hands out the ids of these entities; other types
/// in use are 38 (waypoints), 45 (dynamite), 101 and 118 (ore vein parts).
/// </summary>
public static class EntityTypes
{
    public const ulong Loader = 1;
    public const ulong PipeLoader = 2;
    public const ulong AutoProducer = 3;
    public const ulong ConveyorBalancer = 4;
    public const ulong FluidBox = 5;
    public const ulong DraggableFluidPipeJunction = 6;
    public const ulong POWERLINE = 7;
    public const ulong ALEndConsumer = 8;
    public const ulong SalesItemWarehouseEntity = 9;
    public const ulong DataCable = 10;
    public const ulong DataProcessor = 11;
    public const ulong DataSource = 12;
    public const ulong DataCompare = 13;
    public const ulong DataMemory = 14;
}
