using Zenmevel.Universal;

/// <summary>
/// A named int variable that a lobby scenario script declares and changes; saved with the scenario.
/// </summary>
public class TextScenarioIntVariable
{
	public string UniqueName = "";
	public int IntValue = 0;

	private TextScenarioIntVariable()
	{
	}

	public static TextScenarioIntVariable Create()
	{
		return new TextScenarioIntVariable();
	}

	/// <summary>
	/// Writes the name, then the value; DeserializeFrom reads them back in the same order.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add(this.UniqueName);
		Buffer.AddDelimiterAnd(this.IntValue);
	}

	public static TextScenarioIntVariable DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion)
	{
		TextScenarioIntVariable result = TextScenarioIntVariable.Create();
		result.UniqueName = InputBuffer.ReadString();
		result.IntValue = InputBuffer.ReadInt32();
		return result;
	}
}
