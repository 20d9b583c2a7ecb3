using Zenmevel.Universal;

/// <summary>
/// A named string variable that a lobby scenario script declares and changes; saved with the scenario.
/// </summary>
public class TextScenarioStringVariable
{
	public string UniqueName = "";
	public string StringValue = "";

	private TextScenarioStringVariable()
	{
	}

	public static TextScenarioStringVariable Create()
	{
		return new TextScenarioStringVariable();
	}

	/// <summary>
	/// Writes the name, then the value; DeserializeFrom reads them back in the same order.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add(this.UniqueName);
		Buffer.AddDelimiterAnd(this.StringValue);
	}

	public static TextScenarioStringVariable DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion)
	{
		TextScenarioStringVariable result = TextScenarioStringVariable.Create();
		result.UniqueName = InputBuffer.ReadString();
		result.StringValue = InputBuffer.ReadString();
		return result;
	}
}
