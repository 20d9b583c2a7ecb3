/*
 * Builds lobby scenarios from an XML file, stores them as a flat list of setup operations plus
 * declared int, string and named-sequence variables, writes them to and reads them from a
 * serialization buffer, and runs the setup list in order. CreateBrandNewFromTemplateFilename reads
 * the root attributes. It then either converts each child element into an operation (grammar
 * version 1) or cuts the inner text into operations with ReadOperationFromString (grammar version
 * 2). SerializeTo and DeserializeFrom on both classes must handle the same fields in the same
 * order, because the reader depends only on position. ExecuteStartOfScenarioOperations runs the
 * setup list, and the lookup helpers find declared items by unique name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;

/// <summary>
/// A named list of operations, kept in TextScenario.DeclaredNamedSequencesOfOperations and found
/// with GetNamedSequenceOfOperationsByUniqueName.
/// </summary>
public class TextScenarioNamedSequenceOfOperations
{
	public string UniqueName = "";

	public List<TextScenarioOperation> Operations = new List<TextScenarioOperation>();

	/// <summary>
	/// The constructor is private, so instances come only from Create or DeserializeFrom.
	/// </summary>
	private TextScenarioNamedSequenceOfOperations()
	{
	}

	public static TextScenarioNamedSequenceOfOperations Create()
	{
		TextScenarioNamedSequenceOfOperations result = new TextScenarioNamedSequenceOfOperations();
		return result;
	}

	/// <summary>
	/// Writes the name, then the operation count, then each operation, with a delimiter before
	/// every item after the name; an empty list writes only the name and a count of 0.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add(this.UniqueName);
		Buffer.AddDelimiterAnd(this.Operations.Count);
		for (int i = 0; i < this.Operations.Count; i++)
		{
			Buffer.AddDelimiter();
			this.Operations[i].SerializeTo(Buffer);
		}
	}

	/// <summary>
	/// Reads back in the order SerializeTo wrote: name, count, then that many operations; the
	/// version number is passed unchanged to each operation.
	/// </summary>
	public static TextScenarioNamedSequenceOfOperations DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion)
	{
		TextScenarioNamedSequenceOfOperations result = TextScenarioNamedSequenceOfOperations.Create();
		result.UniqueName = InputBuffer.ReadString();
		int count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.Operations.Add(TextScenarioOperation.DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		}
		return result;
	}

}

/* Represents a scenario that can be run in the Lobby that deals with scenario scripting attached to the lobby rather 
	* than in-game with trigger scripts. This is much more fully-featured and gives direct access to the game code, 
	* but scenario authors must be more cautious/wary of breaking versioning via overuse
	*/
public class TextScenario
{
	public string Name = "";
	public string Description = "";
	/// <summary>
	/// Used as the fallback when the XML root has no SortOrder attribute.
	/// </summary>
	public int SortOrder = 999;
	public readonly List<Expansion> RequiredExpansions = new List<Expansion>();

	/// <summary>
	/// These lists are readonly references, so loading and deserializing fill them in place rather
	/// than replacing them.
	/// </summary>
	public readonly List<TextScenarioOperation> LobbySetupScriptOperations = new List<TextScenarioOperation>();
	public readonly List<TextScenarioIntVariable> DeclaredIntVariables = new List<TextScenarioIntVariable>();
	public readonly List<TextScenarioStringVariable> DeclaredStringVariables = new List<TextScenarioStringVariable>();
	public readonly List<TextScenarioNamedSequenceOfOperations> DeclaredNamedSequencesOfOperations = new List<TextScenarioNamedSequenceOfOperations>();

	private TextScenario()
	{
	}

	private static TextScenario CreateBrandNew()
	{
		TextScenario result = new TextScenario();
		return result;
	}

	/// <summary>
	/// Writes only the expansion list and the four declared lists, each as a count followed by its
	/// items; Name, Description and SortOrder are not part of this buffer. Any change to the order
	/// here needs the same change in DeserializeFrom.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add(this.RequiredExpansions.Count);
		for (int i = 0; i < this.RequiredExpansions.Count; i++)
		{
			// Expansions are stored as their integer values and cast back to Expansion on read.
			Buffer.AddDelimiterAnd((int)this.RequiredExpansions[i]);
		}
		Buffer.AddDelimiterAnd(this.LobbySetupScriptOperations.Count);
		for (int i = 0; i < this.LobbySetupScriptOperations.Count; i++)
		{
			Buffer.AddDelimiter();
			this.LobbySetupScriptOperations[i].SerializeTo(Buffer);
		}
		Buffer.AddDelimiterAnd(this.DeclaredIntVariables.Count);
		for (int i = 0; i < this.DeclaredIntVariables.Count; i++)
		{
			Buffer.AddDelimiter();
			this.DeclaredIntVariables[i].SerializeTo(Buffer);
		}
		Buffer.AddDelimiterAnd(this.DeclaredStringVariables.Count);
		for (int i = 0; i < this.DeclaredStringVariables.Count; i++)
		{
			Buffer.AddDelimiter();
			this.DeclaredStringVariables[i].SerializeTo(Buffer);
		}
		Buffer.AddDelimiterAnd(this.DeclaredNamedSequencesOfOperations.Count);
		for (int i = 0; i < this.DeclaredNamedSequencesOfOperations.Count; i++)
		{
			Buffer.AddDelimiter();
			this.DeclaredNamedSequencesOfOperations[i].SerializeTo(Buffer);
		}
	}

	/// <summary>
	/// Reads five count-prefixed sections in exactly the order SerializeTo wrote them, passing the
	/// version number down to each item.
	/// </summary>
	public static TextScenario DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion)
	{
		TextScenario result = new TextScenario();
		int count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.RequiredExpansions.Add((Expansion)InputBuffer.ReadInt32());
		}

		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.LobbySetupScriptOperations.Add(TextScenarioOperation.DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.DeclaredIntVariables.Add(TextScenarioIntVariable.DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.DeclaredStringVariables.Add(TextScenarioStringVariable.DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			result.DeclaredNamedSequencesOfOperations.Add(TextScenarioNamedSequenceOfOperations.DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		}
		return result;
	}

	/*  * Grammar Version 1 has been superceded by Grammar Version 2.  The code *for* Grammar Version 1 is *here*, though, since that's how we ended *up, and we want to be able to load legacy scenarios. Grammar Version 2	* contains a much more flexible structure, allowing for multi-line terms, and generally adding much better ability	* to access and manipulate information by the scenario scripts.
*/
	public static TextScenario CreateBrandNewFromTemplateFilename(string XMLFilename)
	{
		// Returns null after an assertion failure when the file has no parsable root, or when it
		// does not hold exactly one LobbySetupScriptOperations child.
		TextScenario result = TextScenario.CreateBrandNew();
		XmlElement root = ZenmevelXML.ZenmevelLoadRootElement(XMLFilename);
		if (root == null)
		{
			ZenmevelDebugging.ProcessAssertionFailure("Unable to parse lobby script " + XMLFilename);
			return null;
		}
		string reqExpansions = ZenmevelXML.ZenmevelGetAttributeAsString(root, "RequiresExpansions");
		if (reqExpansions.Length > 0)
		{
			// Each comma-separated entry is converted on its own, and an entry that fails to parse
			// is dropped without a message, so "1,x,3" yields expansions 1 and 3.
			string[] expansionArr = reqExpansions.Split(new char[] { ',' });
			int expansionInt;
			for (int i = 0; i < expansionArr.Length; i++)
			{
				try
				{
					expansionInt = Convert.ToInt32(expansionArr[i]);
					result.RequiredExpansions.Add((Expansion)expansionInt);
				}
				catch
				{
				}
			}
		}
		result.Name = ZenmevelXML.ZenmevelGetAttributeAsString(root, "Name");
		result.Description = ZenmevelXML.ZenmevelGetAttributeAsString(root, "Description");
		result.SortOrder = ZenmevelXML.ZenmevelGetAttributeAsInt(root, "SortOrder", result.SortOrder);
		// A file without a GrammarVersion attribute is read as version 1.
		int GrammarVersion = ZenmevelXML.ZenmevelGetAttributeAsInt(root, "GrammarVersion", 1);

		List<XmlElement> operationsElements = ZenmevelXML.ZenmevelGetChildrenOfType(root, "LobbySetupScriptOperations");
		if (operationsElements.Count != 1)
		{
			ZenmevelDebugging.ProcessAssertionFailure("TextScenario.CreateBrandNewFromTemplateFilename(): Error parsing " + XMLFilename + ", requires exactly 1 LobbySetupScriptOperations child node; found " + operationsElements.Count);
			return null;
		}
		// A version other than 1 or 2 leaves the setup list empty and still returns the scenario.
		if (GrammarVersion == 1)
		{
			// In version 1, every child element of the setup node becomes one operation, in
			// document order.
			List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren(operationsElements[0]);
			for (int i = 0; i < children.Count; i++)
			{
				result.LobbySetupScriptOperations.Add(TextScenarioOperation.CreateFromXmlElement(children[i]));
			}
		}
		else if (GrammarVersion == 2)
		{
			string text = operationsElements[0].InnerText;
			// The pattern removes everything from "//" to the end of its line, because "." does
			// not match a newline; comments are stripped before braces and semicolons are counted.
			text = Regex.Replace(text, "//.*", ""); //get rid of all comments
			int index = 0;
			// The loop stops at the first null, which comes from the end of the text, a parse
			// error, or an operation the parser refuses.
			while (true)
			{
				TextScenarioOperation operation = ReadOperationFromString(XMLFilename, text, ref index);
				if (operation == null)
					break;
				result.LobbySetupScriptOperations.Add(operation);
			}
		}
		return result;
	}

	/// <summary>
	/// Scans from readingFromIndex to the next top-level ';', or to the '}' that closes the first
	/// '{'. On return, readingFromIndex points just past the terminator. For "a;b{c;d}" the first
	/// call yields "a;" with the index at 2, and the second call yields "b{c;d}" with the index at 8.
	/// </summary>
	public static TextScenarioOperation ReadOperationFromString(string XMLFilename, string scriptText, ref int readingFromIndex)
	{
		TextScenarioOperation tso = null;
		// Text before the first non-space character stays in the operation text, so a remainder of
		// "  x;" is passed on as "  x;".
		int operationStart = readingFromIndex;
		int operationEnd;
		string operationText;
		bool isFinished = false;
		bool hasSpottedOperationStart = false;
		bool isMultiLine = false;
		// Semicolons inside braces do not end the operation; only a return to depth 0 does. For
		// example, "b{c{d}e}" reaches depths 1, 2, 1, 0 and ends at its last '}'.
		int bracketDepth = 0;
		for (; readingFromIndex < scriptText.Length; readingFromIndex++)
		{
			Char currChar = scriptText[readingFromIndex];
			switch (currChar)
			{
				case ';':
					//end this operation. could be the end of the script even
					hasSpottedOperationStart = true;
					if (bracketDepth <= 0)
						isFinished = true;
					break;
				case '{':
					hasSpottedOperationStart = true;
					bracketDepth++;
					break;
				case '}':
					hasSpottedOperationStart = true;
					// A '}' with no open '{' is an error; the index is left on that '}' and null
					// is returned.
					if (bracketDepth <= 0)
					{
						ZenmevelDebugging.ProcessAssertionFailure("TextScenario.CreateBrandNewFromTemplateFilename(): Error parsing " + XMLFilename + ", } encountered in context where there is no { to match; " + Environment.NewLine
							+ "Text tried to parse for this operation: " + Environment.NewLine + scriptText.Substring(operationStart, readingFromIndex - operationStart) + Environment.NewLine + "Text of script up to this point:" + Environment.NewLine + scriptText.Substring(0, readingFromIndex));
						return null;
					}
					//end the braces
					bracketDepth--;
					if (bracketDepth == 0)
					{
						isFinished = true;
					}
					break;
				default:
					// Whitespace alone does not mark the start of an operation, which lets
					// trailing blank text end the script without an error.
					if (!hasSpottedOperationStart)
					{
						if (!Char.IsWhiteSpace(currChar))
						{
							hasSpottedOperationStart = true;
						}
						//else don't run this logic on the whitespace
					}
					break;
			}
			if (isFinished)
			{
				// Moves past the terminator so that the next call starts on the following
				// character.
				readingFromIndex++;
				break;
			}
		}
		if (!isFinished)
		{
			// Running out of text after non-space characters, such as "{a" or a bare "x" with no
			// ';', is reported; running out after only whitespace is the normal end of the script.
			if (hasSpottedOperationStart)
			{
				ZenmevelDebugging.ProcessAssertionFailure("TextScenario.CreateBrandNewFromTemplateFilename(): Error parsing " + XMLFilename + ", } encountered operation with no termination (either ; or a body enclosed in { and } ); " + Environment.NewLine
						+ "Text tried to parse for this operation: " + Environment.NewLine + scriptText.Substring(operationStart, readingFromIndex - operationStart) + Environment.NewLine + "Text of script up to this point:" + Environment.NewLine + scriptText.Substring(0, readingFromIndex));
			}
			//else we've hit the end of the text; expected
			return null;
		}
		// The terminator is kept in operationText, as the operation's parser reads it, also where
		// it is the text's last character.
		operationEnd = readingFromIndex;
		// An operation the parser refuses, such as a lone ";", returns null. That also stops the
		// caller's loop.
		if (operationEnd > operationStart)
		{
			operationText = scriptText.Substring(operationStart, (operationEnd - operationStart));
			tso = TextScenarioOperation.GrammarVersion2_CreateFromString(operationText);
		}
		return tso;
	}
	/// <summary>
	/// When debug output is on, logs a description of every setup operation first, then executes
	/// the operations in list order against this scenario.
	/// </summary>
	public void ExecuteStartOfScenarioOperations()
	{
		TextScenarioOperation operation;
		if (Game.Instance.DebugOutputOn)
		{
			ZenmevelCharacterBuffer charBuffer = new ZenmevelCharacterBuffer();
			charBuffer.Add("Calling ExecuteStartOfScenarioOperations on" + this.Name + ", operations:\n");
			for (int i = 0; i < this.LobbySetupScriptOperations.Count;i++)
			{
				operation = this.LobbySetupScriptOperations[i];
				operation.WriteDebugDescriptionToBuffer(charBuffer, 0);
			}
			ZenmevelDebugging.ZenmevelDebugLog(charBuffer.ToString(), DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
		}
		for (int i = 0; i < this.LobbySetupScriptOperations.Count; i++)
		{
			operation = this.LobbySetupScriptOperations[i];
			switch (operation.Execute(this))
			{
				// Error and TerminateScript both stop the run and skip the remaining operations;
				// any other result moves on to the next one.
				case TextScenarioOperation.OperationExecutionResultType.Error:
					return;
				case TextScenarioOperation.OperationExecutionResultType.TerminateScript:
					return;
				default:
					break;
			}
		}
	}
	
	#region Helper Methods
	/// <summary>
	/// Linear search by exact, case-sensitive name; with duplicate names the earlier declared entry
	/// wins, and null means no match. The two lookups below work the same way.
	/// </summary>
	public TextScenarioIntVariable GetIntVariableByUniqueName(string UniqueName)
	{
		TextScenarioIntVariable variable;
		for (int i = 0; i < this.DeclaredIntVariables.Count; i++)
		{
			variable = this.DeclaredIntVariables[i];
			if (variable.UniqueName == UniqueName)
				return variable;
		}
		return null;
	}

	public TextScenarioStringVariable GetStringVariableByUniqueName(string UniqueName)
	{
		TextScenarioStringVariable variable;
		for (int i = 0; i < this.DeclaredStringVariables.Count; i++)
		{
			variable = this.DeclaredStringVariables[i];
			if (variable.UniqueName == UniqueName)
				return variable;
		}
		return null;
	}

	public TextScenarioNamedSequenceOfOperations GetNamedSequenceOfOperationsByUniqueName(string UniqueName)
	{
		TextScenarioNamedSequenceOfOperations sequence;
		for (int i = 0; i < this.DeclaredNamedSequencesOfOperations.Count; i++)
		{
			sequence = this.DeclaredNamedSequencesOfOperations[i];
			if (sequence.UniqueName == UniqueName)
				return sequence;
		}
		return null;
	}
	#endregion
}
