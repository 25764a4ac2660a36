using MessagePack;
using MessagePack.Formatters;
using Xunit;

public class FormatterTests
{
	[Fact]
	public void ConveyorControlsRoundTripAndRejectNil()
	{
		var formatter = new ConveyorDataSystemControlsFormatter();
		var options = MessagePackSerializerOptions.Standard;
		var value = new ConveyorDataSystemControls { sleepStateCondition_isEnabled = IOBool.iotrue, dsOperator = 3, leftSlot = -7, rightSlot = 42, pulsePassingItems = IOBool.iofalse };
		var buffer = new System.Buffers.ArrayBufferWriter<byte>();
		var writer = new MessagePackWriter(buffer);
		formatter.Serialize(ref writer, value, options);
		writer.Flush();
		var reader = new MessagePackReader(buffer.WrittenMemory);
		var back = formatter.Deserialize(ref reader, options);
		Assert.Equal(value, back);

		Assert.Throws<System.InvalidOperationException>(() => { var nil = new MessagePackReader(new byte[] { MessagePackCode.Nil }); formatter.Deserialize(ref nil, options); });
	}
}
