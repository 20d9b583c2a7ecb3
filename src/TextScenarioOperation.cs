/*
 * Represents one lobby-setup script statement and handles building, storing and running it. An
 * operation is built from an XML element (CreateFromXmlElement) or from a text statement, which
 * GrammarVersion2_CreateFromString tokenizes before the symbol parser fills the fields. It can
 * also be written to and read back from a serialization buffer. Nested operations hang off
 * ContainedOperations, IfTrue and IfFalse, so a script is a tree that serialization, Execute and
 * the debug writer walk recursively. Execute reads and writes the TextScenario's variables and
 * named sequences and changes lobby controls, returning result codes that carry loop and script
 * signals up the tree.
 */
using UnityEngine;
using Ionic.Zlib;
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Lidgren.Network;

public class TextScenarioOperation
{
	/// <summary>
	/// Shared descriptor picked from TextScenarioOperationTypeData.Lookup by operation type.
	/// TypeData.Type drives every switch in Execute, and it is the only part of the descriptor that
	/// SerializeTo writes. It stays null only on an object built by the text grammar whose first
	/// symbol was not recognized, which is how GrammarVersion2_CreateFromString detects an unknown
	/// statement.
	/// </summary>
	public TextScenarioOperationTypeData TypeData;

	/// <summary>
	/// Name of the variable or named sequence that an operation declares or changes. The declare
	/// and change cases of Execute throw on the empty string, so the empty default means not set.
	/// </summary>
	public string TargetVariableName = "";

	/// <summary>
	/// Read only by DeclareAndInitializeVariable, where it decides whether an int or a string
	/// variable is created and therefore which family of evaluation helpers is used; None makes
	/// Execute throw.
	/// </summary>
	public TextScenarioVariableType NewVariableType = TextScenarioVariableType.None;

	#region Expression operands
	/// <summary>
	/// Operator applied to the two evaluated operands when a variable is declared or changed. With
	/// None the result is simply the first operand, so single-value assignments leave this unset
	/// and the second operand's value is ignored.
	/// </summary>
	public TextScenarioIntOperatorType ExpressionIntOperatorType = TextScenarioIntOperatorType.None;
	public TextScenarioStringOperatorType ExpressionStringOperatorType = TextScenarioStringOperatorType.None;

	/// <summary>
	/// Each source tells the evaluation helpers where an operand's value comes from: a literal
	/// field such as Int1 or String1, a variable named in IntVariable1Name and the like, a
	/// gamestate input, or an enum member name held in String1. A literal source whose field was
	/// never filled evaluates to that field's default, 0 or the empty string.
	/// </summary>
	public TextScenarioOperandSource Operand1Source = TextScenarioOperandSource.None;
	public TextScenarioOperandSource Operand2Source = TextScenarioOperandSource.None;
	/// <summary>
	/// Literal for the first operand. It is also the lower bound for RandomInt, and in the XML form
	/// of the intensity changes it carries the intensity value, because the default second operand
	/// for those changes is Int1.
	/// </summary>
	public int Int1 = 0;
	public string IntVariable1Name = "";
	public TextScenarioIntGamestateInputType FirstIntGametateInputType = TextScenarioIntGamestateInputType.None;
	/// <summary>
	/// Holds a string literal, the enum member name or names read by the enum-literal sources, the
	/// accessibility keyword, or the faction or plot name parsed by the Current...Intensity
	/// gamestate inputs.
	/// </summary>
	public string String1 = "";
	public string StringVariable1Name = "";
	public TextScenarioStringGamestateInputType FirstStringGametateInputType = TextScenarioStringGamestateInputType.None;

	/// <summary>
	/// Second literal; also the upper bound for RandomInt and, for the AI difficulty changes, the
	/// part multiplied by 100 before it is combined with the first operand through FInt.FromParts.
	/// </summary>
	public int Int2 = 0;
	public string IntVariable2Name = "";
	public TextScenarioIntGamestateInputType SecondIntGametateInputType = TextScenarioIntGamestateInputType.None;
	public string String2 = "";
	public string StringVariable2Name = "";
	public TextScenarioStringGamestateInputType SecondStringGametateInputType = TextScenarioStringGamestateInputType.None;

	/// <summary>
	/// Body of a DeclareNamedSequenceOfOperations; null when nothing was added. Execute hands this
	/// same list object to the declared sequence, so the sequence and this operation share it.
	/// </summary>
	public List<TextScenarioOperation> ContainedOperations = null;

	/// <summary>
	/// Condition of an IfElseBranch or Loop. Execute uses the int comparison when it is not None,
	/// otherwise the string comparison; an IfElseBranch with both None throws, while a Loop with
	/// both None treats its condition as true.
	/// </summary>
	public TextScenarioIntComparisonType IntComparisonType = TextScenarioIntComparisonType.None;
	public TextScenarioStringComparisonType StringComparisonType = TextScenarioStringComparisonType.None;
	/// <summary>
	/// Run when the condition holds; for a Loop this list is the loop body. IfFalse is run only by
	/// an IfElseBranch whose condition fails, never by a Loop, which stops as soon as its condition
	/// is false.
	/// </summary>
	public List<TextScenarioOperation> IfTrue = null;
	public List<TextScenarioOperation> IfFalse = null;
	/// <summary>
	/// Which lobby setting a ChangeLobby operation changes. During XML parsing an alias tag name
	/// can set it, and that value also chooses the default operand sources.
	/// </summary>
	public TextScenarioChangeType ChangeType = TextScenarioChangeType.None;

	//only defined for Loops
	public int MaximumIterations = 0;
	#endregion

	//added for debugging
	public int LineNumber = -1;
	/// <summary>
	/// LineNumber and LinePosition stay at -1 when unknown. CreateFromXmlElement fills both from
	/// IXmlLineInfo when the element carries line info, and the text grammar leaves them at -1.
	/// LogError prints only the values that are set, and both are serialized.
	/// </summary>
	public int LinePosition = -1;
	/// <summary>
	/// Source text kept for logs: the element's OuterXml for XML, or the whole OperationText string
	/// for the text grammar. SerializeTo does not write it, so a deserialized operation keeps the
	/// empty default.
	/// </summary>
	public string DebugOriginalXml = "";

	/// <summary>
	/// Private, so outside code must go through Create, DeserializeFrom or the parsers, all of
	/// which end with TypeData set. GrammarVersion2_CreateFromString calls it directly and relies
	/// on TypeData staying null until the symbol parser assigns it.
	/// </summary>
	private TextScenarioOperation() { }

	/// <summary>
	/// Finds the descriptor by casting the enum to int, so Lookup needs an entry at the index of
	/// every TextScenarioOperationType value passed in. All other fields keep their declared
	/// defaults until the caller fills them.
	/// </summary>
	public static TextScenarioOperation Create(TextScenarioOperationType Type)
	{
		TextScenarioOperation op = new TextScenarioOperation();
		op.TypeData = TextScenarioOperationTypeData.Lookup[(int)Type];
		return op;
	}

	/// <summary>
	/// Writes every field except DebugOriginalXml as delimiter-separated values, type first, in the
	/// order DeserializeFrom reads them. Each nested list becomes a count followed by each child
	/// serialized in place, a depth-first flattening of the tree. For example, an IfElseBranch with
	/// null ContainedOperations, two IfTrue children and a null IfFalse writes '0', then 2 and both
	/// children, then '0'.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer)
	{
		Buffer.Add((int)this.TypeData.Type);
		Buffer.AddDelimiterAnd(this.TargetVariableName);
		Buffer.AddDelimiterAnd((int)this.NewVariableType);
		Buffer.AddDelimiterAnd((int)this.ExpressionIntOperatorType);
		Buffer.AddDelimiterAnd((int)this.ExpressionStringOperatorType);
		Buffer.AddDelimiterAnd((int)this.Operand1Source);
		Buffer.AddDelimiterAnd((int)this.Operand2Source);
		Buffer.AddDelimiterAnd(this.Int1);
		Buffer.AddDelimiterAnd(this.IntVariable1Name);
		Buffer.AddDelimiterAnd((int)this.FirstIntGametateInputType);
		Buffer.AddDelimiterAnd(this.String1);
		Buffer.AddDelimiterAnd(this.StringVariable1Name);
		Buffer.AddDelimiterAnd((int)this.FirstStringGametateInputType);
		Buffer.AddDelimiterAnd(this.Int2);
		Buffer.AddDelimiterAnd(this.IntVariable2Name);
		Buffer.AddDelimiterAnd((int)this.SecondIntGametateInputType);
		Buffer.AddDelimiterAnd(this.String2);
		Buffer.AddDelimiterAnd(this.StringVariable2Name);
		Buffer.AddDelimiterAnd((int)this.SecondStringGametateInputType);
		Buffer.AddDelimiterAnd((int)this.IntComparisonType);
		Buffer.AddDelimiterAnd((int)this.StringComparisonType);

		if (this.ContainedOperations == null)
			Buffer.AddDelimiterAnd('0');
		else
		{
			Buffer.AddDelimiterAnd(this.ContainedOperations.Count);
			for (int i = 0; i < this.ContainedOperations.Count; i++)
			{
				// The delimiter is written here because a child's SerializeTo starts with a plain
				// Add of its type rather than AddDelimiterAnd.
				Buffer.AddDelimiter();
				this.ContainedOperations[i].SerializeTo(Buffer);
			}
		}
		if (this.IfTrue == null)
			Buffer.AddDelimiterAnd('0');
		else
		{
			Buffer.AddDelimiterAnd(this.IfTrue.Count);
			for (int i = 0; i < this.IfTrue.Count; i++)
			{
				Buffer.AddDelimiter();
				this.IfTrue[i].SerializeTo(Buffer);
			}
		}
		if (this.IfFalse == null)
			Buffer.AddDelimiterAnd('0');
		else
		{
			Buffer.AddDelimiterAnd(this.IfFalse.Count);
			for (int i = 0; i < this.IfFalse.Count; i++)
			{
				Buffer.AddDelimiter();
				this.IfFalse[i].SerializeTo(Buffer);
			}
		}
		// These four fields follow the nested lists, so a reader must consume every child before
		// it reaches the parent's ChangeType and line information.
		Buffer.AddDelimiterAnd((int)this.ChangeType);
		Buffer.AddDelimiterAnd(this.MaximumIterations);
		Buffer.AddDelimiterAnd(this.LineNumber);
		Buffer.AddDelimiterAnd(this.LinePosition);
	}

	/// <summary>
	/// Reads fields in exactly the order SerializeTo writes them, so both methods must change
	/// together.
	/// </summary>
	public static TextScenarioOperation DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion)
	{
		// Create fills TypeData from this value; the remaining fields are then overwritten one by
		// one in stream order.
		TextScenarioOperationType type = (TextScenarioOperationType)InputBuffer.ReadInt32();

		TextScenarioOperation op = Create(type);
		op.TargetVariableName = InputBuffer.ReadString();
		op.NewVariableType = (TextScenarioVariableType)InputBuffer.ReadInt32();
		op.ExpressionIntOperatorType = (TextScenarioIntOperatorType)InputBuffer.ReadInt32();
		op.ExpressionStringOperatorType = (TextScenarioStringOperatorType)InputBuffer.ReadInt32();
		op.Operand1Source = (TextScenarioOperandSource)InputBuffer.ReadInt32();
		op.Operand2Source = (TextScenarioOperandSource)InputBuffer.ReadInt32();
		op.Int1 = InputBuffer.ReadInt32();
		op.IntVariable1Name = InputBuffer.ReadString();
		op.FirstIntGametateInputType = (TextScenarioIntGamestateInputType)InputBuffer.ReadInt32();
		op.String1 = InputBuffer.ReadString();
		op.StringVariable1Name = InputBuffer.ReadString();
		op.FirstStringGametateInputType = (TextScenarioStringGamestateInputType)InputBuffer.ReadInt32();
		op.Int2 = InputBuffer.ReadInt32();
		op.IntVariable2Name = InputBuffer.ReadString();
		op.SecondIntGametateInputType = (TextScenarioIntGamestateInputType)InputBuffer.ReadInt32();
		op.String2 = InputBuffer.ReadString();
		op.StringVariable2Name = InputBuffer.ReadString();
		op.SecondStringGametateInputType = (TextScenarioStringGamestateInputType)InputBuffer.ReadInt32();
		op.IntComparisonType = (TextScenarioIntComparisonType)InputBuffer.ReadInt32();
		op.StringComparisonType = (TextScenarioStringComparisonType)InputBuffer.ReadInt32();

		// Each count drives that many recursive reads, and a count of zero leaves the list null,
		// matching what SerializeTo writes for a null list. FromWorldSerializationVersion is only
		// handed down to the children in this method.
		int count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
			op.AddContainedOperation(DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
			op.AddOperationToPerformIfConditionIsTrue(DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
			op.AddOperationToPerformIfConditionIsFalse(DeserializeFrom(InputBuffer, FromWorldSerializationVersion));
		op.ChangeType = (TextScenarioChangeType)InputBuffer.ReadInt32();
		op.MaximumIterations = InputBuffer.ReadInt32();
		op.LineNumber = InputBuffer.ReadInt32();
		op.LinePosition = InputBuffer.ReadInt32();
		return op;
	}

	/// <summary>
	/// These three Add helpers create their list on first use, so a list stays null while nothing
	/// is added; SerializeTo and the If/Loop case of Execute both handle null as an empty list.
	/// </summary>
	private void AddContainedOperation(TextScenarioOperation Operation)
	{
		if (this.ContainedOperations == null)
			this.ContainedOperations = new List<TextScenarioOperation>();
		this.ContainedOperations.Add(Operation);
	}

	private void AddOperationToPerformIfConditionIsTrue(TextScenarioOperation Operation)
	{
		if (this.IfTrue == null)
			this.IfTrue = new List<TextScenarioOperation>();
		this.IfTrue.Add(Operation);
	}

	private void AddOperationToPerformIfConditionIsFalse(TextScenarioOperation Operation)
	{
		if (this.IfFalse == null)
			this.IfFalse = new List<TextScenarioOperation>();
		this.IfFalse.Add(Operation);
	}

	/// <summary>
	/// Builds one operation from an XML element, recursing into child elements. The tag name is an
	/// operation type, a ChangeType alias, or the GetRandom or If alias; attributes fill the
	/// operand fields, and alias defaults cover attributes that are absent. Throws on attributes
	/// the method does not read, on a Loop whose MaximumIterations is outside 1 to 99999, and on
	/// more than one IfTrue or IfFalse child. It also throws on a DeclareNamedSequenceOfOperations
	/// with no children.
	/// </summary>
	public static TextScenarioOperation CreateFromXmlElement(XmlElement Element)
	{
		// Outputs of the tag-name parse. They start at None or false and change only when the tag
		// is an alias, so below they serve as defaults for the matching attributes.
		TextScenarioChangeType implicitChangeType = TextScenarioChangeType.None;
		TextScenarioOperandSource implicitOperand1Source = TextScenarioOperandSource.None;
		TextScenarioIntGamestateInputType implicitGamestateIntInput1 = TextScenarioIntGamestateInputType.None;
		bool isIfElseBranchWithNoElse = false;

		TextScenarioOperationType type = ParseTextScenarioOperationTypeFromString(Element.Name, ref implicitChangeType, ref implicitOperand1Source, ref implicitGamestateIntInput1, ref isIfElseBranchWithNoElse);
		TextScenarioOperation op = Create(type);

		// Every attribute requested between here and GetRememberedRequestedAttributeNames counts
		// as known. Any attribute on the element that is not requested in this span is rejected
		// further down, so a new attribute must be read inside this block or scripts using it will
		// fail to load.
		ZenmevelXML.StartRememberingRequestedAttributeNames();

		// UniqueName is read first and then serves as the default for TargetVariable, so
		// TargetVariable wins when both are present and either one alone works.
		op.TargetVariableName = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "UniqueName");
		op.TargetVariableName = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "TargetVariable", op.TargetVariableName);
		op.NewVariableType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioVariableType>(Element, "VariableType");
		op.ExpressionIntOperatorType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioIntOperatorType>(Element, "IntOperator");
		op.ExpressionStringOperatorType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioStringOperatorType>(Element, "StringOperator");
		// Operand1 falls back to the source implied by an alias ChangeType, and when that is None
		// as well, to the GetRandom alias's GamestateInt1. For example, a GetRandom tag with no
		// Operand1 attribute ends with Operand1Source GamestateInt1 and FirstIntGametateInputType
		// RandomInt, reading its bounds from Int1 and Int2.
		op.Operand1Source = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioOperandSource>(Element, "Operand1", GetImplicitOperand1SourceBasedOnChangeType(implicitChangeType));
		if (op.Operand1Source == TextScenarioOperandSource.None)
			op.Operand1Source = implicitOperand1Source;
		op.Operand2Source = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioOperandSource>(Element, "Operand2", GetImplicitOperand2SourceBasedOnChangeType(implicitChangeType));
		op.Int1 = ZenmevelXML.ZenmevelGetAttributeAsInt(Element, "Int1");
		op.IntVariable1Name = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "IntVariable1");
		op.FirstIntGametateInputType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioIntGamestateInputType>(Element, "GamestateInt1", implicitGamestateIntInput1);
		op.String1 = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "String1");
		op.StringVariable1Name = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "StringVariable1");
		op.FirstStringGametateInputType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioStringGamestateInputType>(Element, "GamestateString1");
		op.Int2 = ZenmevelXML.ZenmevelGetAttributeAsInt(Element, "Int2");
		op.IntVariable2Name = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "IntVariable2");
		op.SecondIntGametateInputType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioIntGamestateInputType>(Element, "GamestateInt2");
		op.String2 = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "String2");
		op.StringVariable2Name = ZenmevelXML.ZenmevelGetAttributeAsString(Element, "StringVariable2");
		op.SecondStringGametateInputType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioStringGamestateInputType>(Element, "SeocndStringGamestateInput");
		op.IntComparisonType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioIntComparisonType>(Element, "IntComparison");
		op.StringComparisonType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioStringComparisonType>(Element, "StringComparison");
		// An explicit ChangeType attribute overrides the one implied by an alias tag; with
		// neither, it stays None.
		op.ChangeType = ZenmevelXML.ZenmevelGetAttributeAsEnum<TextScenarioChangeType>(Element, "ChangeType", implicitChangeType);
		op.MaximumIterations = ZenmevelXML.ZenmevelGetAttributeAsInt(Element, "MaximumIterations");

		// List.Contains compares strings ordinally and case-sensitively, so attribute names on the
		// element must match the requested names exactly.
		List<string> attributeNames = ZenmevelXML.GetRememberedRequestedAttributeNames();
		List<string> otherAttributeNames = ZenmevelXML.ZenmevelGetAllAttributeNames(Element);
		for (int i = 0; i < otherAttributeNames.Count; i++)
		{
			string name = otherAttributeNames[i];
			if (!attributeNames.Contains(name))
				throw new Exception("TestScenarioOperation.CreateFromXmlElement(): operation node had attribute named '" + name + "', which does not match any attribute name the game looks for.");
		}

		// Rejects 0, negatives and anything above 99999. Execute later runs the Loop body at most
		// MaximumIterations times.
		if (op.TypeData.Type == TextScenarioOperationType.Loop && (op.MaximumIterations <= 0 || op.MaximumIterations > 99999))
		{
			throw new Exception("TestScenarioOperation.CreateFromXmlElement(): operation node of type Loop had MaximumInterations value either undefined or outside allowed range of 1-99999");
		}

		// For a Loop tag or the If alias, the element's own children form the true branch. An
		// IfElseBranch tag instead expects at most one IfTrue and one IfFalse child, whose
		// children are the branches. Either wrapper may be absent, leaving that list null.
		if (op.TypeData.Type == TextScenarioOperationType.IfElseBranch || op.TypeData.Type == TextScenarioOperationType.Loop)
		{
			// Folding Loop into the no-else flag is what makes a Loop take its body directly from
			// its children and never look for an IfFalse child.
			isIfElseBranchWithNoElse = isIfElseBranchWithNoElse || op.TypeData.Type == TextScenarioOperationType.Loop;

			XmlElement trueElement = null;
			if (isIfElseBranchWithNoElse)
			{
				trueElement = Element;
			}
			else
			{
				List<XmlElement> trueElements = ZenmevelXML.ZenmevelGetChildrenOfType(Element, "IfTrue");
				if (trueElements.Count > 1)
					throw new Exception("TextScenarioOperation.CreateFromXmlElement(): Error parsing operation node, requires 0 or 1 IfTrue children, found " + trueElements.Count + "\nxml as follows:\n\n" + Element.OuterXml);
				if (trueElements.Count == 1)
					trueElement = trueElements[0];
			}

			if (trueElement != null)
			{
				// Each child gets a full recursive parse, so Ifs, Loops and sequences nest to any
				// depth and an error in a child propagates out of this call.
				List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren(trueElement);
				for (int i = 0; i < children.Count; i++)
					op.AddOperationToPerformIfConditionIsTrue(CreateFromXmlElement(children[i]));
			}
			XmlElement falseElement = null;
			if (!isIfElseBranchWithNoElse)
			{
				List<XmlElement> falseElements = ZenmevelXML.ZenmevelGetChildrenOfType(Element, "IfFalse");
				if (falseElements.Count > 1)
					throw new Exception("TextScenarioOperation.CreateFromXmlElement(): Error parsing operation node, requires 0 or 1 IfFalse children, found " + falseElements.Count + "\nxml as follows:\n\n" + Element.OuterXml);
				if (falseElements.Count == 1)
					falseElement = falseElements[0];
			}
			if (falseElement != null)
			{
				List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren(falseElement);
				for (int i = 0; i < children.Count; i++)
					op.AddOperationToPerformIfConditionIsFalse(CreateFromXmlElement(children[i]));
			}
		}
		else if (op.TypeData.Type == TextScenarioOperationType.DeclareNamedSequenceOfOperations)
		{
			// Children become ContainedOperations in document order, and at least one is required.
			List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren(Element);
			if (children.Count < 1)
				throw new Exception("TextScenarioOperation.CreateFromXmlElement(): Error parsing DeclareNamedSequenceOfOperations operation node, requires 1 or more children, found " + children.Count + "\nxml as follows:\n\n" + Element.OuterXml);
			for (int i = 0; i < children.Count; i++)
				op.AddContainedOperation(CreateFromXmlElement(children[i]));
		}

		// Recorded by every recursive call, so each nested operation carries its own source text
		// and location for LogError and for the exception handler in Execute.
		op.DebugOriginalXml = Element.OuterXml;
		if (Element is IXmlLineInfo)
		{
			IXmlLineInfo lineInfo = (IXmlLineInfo)Element;
			if (lineInfo.HasLineInfo())
			{
				op.LineNumber = lineInfo.LineNumber;
				op.LinePosition = lineInfo.LinePosition;
			}
		}
		return op;
	}

	#region New grammar
	/// <summary>
	/// Maps a statement name and its raw parameter symbols onto a fresh operation. It picks
	/// TypeData and any ChangeType, comparison or operator, then classifies each parameter with
	/// GetCategoryOfParameter and stores it in the matching operand fields. Wrong parameter counts
	/// or categories throw, and an unrecognized name is logged and returns false. The caller must
	/// pass an object whose TypeData is null, because that null is all the final check looks at.
	/// </summary>
	public static bool GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols(string FirstSymbol, List<string> ParameterSymbols, TextScenarioOperation OperationObject)
	{
		switch (FirstSymbol)
		{
			#region non-lobby things
			#region Declare/SetVariable
			// Both parameters must be quoted string literals; for example DeclareVariable("Int",
			// "count") sets NewVariableType to Int and TargetVariableName to count. No operand
			// sources are set, so when this runs the variable starts from two None operands: 0 for
			// an int, the empty string for a string.
			case "DeclareVariable":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.DeclareAndInitializeVariable];
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				//param 1 is the variable type
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						{
							string paramValue = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
							// The comparison is against the enum member names, so the quoted text
							// must be exactly Int or String, case included.
							if (paramValue == TextScenarioVariableType.Int.ToString())
								OperationObject.NewVariableType = TextScenarioVariableType.Int;
							else if (paramValue == TextScenarioVariableType.String.ToString())
								OperationObject.NewVariableType = TextScenarioVariableType.String;
							else
								throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires that parameter 1 be either \"Int\" or \"String\"");
							break;
						}
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal as parameter 1");
					default:
						break;
				}
				//param 2 is the new variable name
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						{
							OperationObject.TargetVariableName = GetActualStringLiteralFromParsedText(ParameterSymbols[1]);
							break;
						}
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal as parameter 2");
					default:
						break;
				}
				break;
			// The target is a quoted name that becomes TargetVariableName, while an unquoted
			// symbol in the value position is read as a variable reference. For example,
			// SetIntVariableToValue("x", y) copies variable y into x, and
			// SetIntVariableToValue("x", 5) stores 5 through Int1.
			case "SetIntVariableToValue":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeVariable];
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				//param 1 is the variable name
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.TargetVariableName = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal (a variable name, not a variable) as parameter 1");
					default:
						break;
				}
				//param 2 is the value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand1Source = TextScenarioOperandSource.Int1;
						// The symbol has already passed the digit check; Convert.ToInt32 throws an
						// OverflowException when the number does not fit in an int.
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand1Source = TextScenarioOperandSource.IntVariable1;
						OperationObject.IntVariable1Name = ParameterSymbols[1];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 2");
					default:
						break;
				}
				break;
			// Parameters are target, left and right, with left going to operand 1 and right to
			// operand 2. For example, SetIntVariableToLeftMinusRight("x", 10, y) stores 10 minus
			// the current value of y into x when it runs.
			case "SetIntVariableToSum":
			case "SetIntVariableToLeftMinusRight":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeVariable];
				switch (FirstSymbol)
				{
					case "SetIntVariableToSum":
						OperationObject.ExpressionIntOperatorType = TextScenarioIntOperatorType.Add;
						break;
					case "SetIntVariableToLeftMinusRight":
						OperationObject.ExpressionIntOperatorType = TextScenarioIntOperatorType.Subtract;
						break;
				}
				if (ParameterSymbols.Count != 3)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 3 parameters, found " + ParameterSymbols.Count);
				//param 1 is the variable name
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.TargetVariableName = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal (a variable name, not a variable) as parameter 1");
					default:
						break;
				}
				//param 2 is the Int1 value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand1Source = TextScenarioOperandSource.Int1;
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand1Source = TextScenarioOperandSource.IntVariable1;
						OperationObject.IntVariable1Name = ParameterSymbols[1];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 2");
					default:
						break;
				}
				//param 3 is the Int2 value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[2]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand2Source = TextScenarioOperandSource.Int2;
						OperationObject.Int2 = Convert.ToInt32(ParameterSymbols[2]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand2Source = TextScenarioOperandSource.IntVariable2;
						OperationObject.IntVariable2Name = ParameterSymbols[2];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 3");
					default:
						break;
				}
				break;
			// Reads a current lobby intensity into a variable. The second parameter is a quoted
			// faction or plot name kept in String1, and Enum.Parse resolves it only when the
			// operation runs, so a misspelled name fails at execution, not here.
			case "SetIntVariableToCurrentMinorFactionIntensity":
			case "SetIntVariableToCurrentFirstPlayerAIPlotIntensity":
			case "SetIntVariableToCurrentSecondPlayerAIPlotIntensity":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeVariable];
				OperationObject.Operand1Source = TextScenarioOperandSource.GamestateInt1;
				switch (FirstSymbol)
				{
					case "SetIntVariableToCurrentMinorFactionIntensity":
						OperationObject.FirstIntGametateInputType = TextScenarioIntGamestateInputType.CurrentMinorFactionIntensity;
						break;
					case "SetIntVariableToCurrentFirstPlayerAIPlotIntensity":
						OperationObject.FirstIntGametateInputType = TextScenarioIntGamestateInputType.CurrentFirstPlayerAIPlotIntensity;
						break;
					case "SetIntVariableToCurrentSecondPlayerAIPlotIntensity":
						OperationObject.FirstIntGametateInputType = TextScenarioIntGamestateInputType.CurrentSecondPlayerAIPlotIntensity;
						break;
				}
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				//param 1 is the variable name
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.TargetVariableName = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal (a variable name, not a variable) as parameter 1");
					default:
						break;
				}
				//param 2 is the MinorFaction/PlayerAIPlot type to get value of
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal as parameter 2");
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.String1 = GetActualStringLiteralFromParsedText(ParameterSymbols[1]);
						break;
				}
				break;
			// Keeps both bounds in Int1 and Int2 and reads them through the RandomInt gamestate
			// input; variables are refused for the bounds. Operand2Source and the operator stay
			// None, so the stored result is just the random value.
			case "SetIntVariableToRandom":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeVariable];
				OperationObject.Operand1Source = TextScenarioOperandSource.GamestateInt1;
				OperationObject.FirstIntGametateInputType = TextScenarioIntGamestateInputType.RandomInt;
				if (ParameterSymbols.Count != 3)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 3 parameters, found " + ParameterSymbols.Count);
				//param 1 is the variable name
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.TargetVariableName = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal (a variable name, not a variable) as parameter 1");
					default:
						break;
				}
				//param 2 is the Int1 lower bound
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept an int literal as parameter 2");
					default:
						break;
				}
				//param 3 is the Int2 upper bound
				switch (GetCategoryOfParameter(ParameterSymbols[2]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Int2 = Convert.ToInt32(ParameterSymbols[2]);
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept an int literal as parameter 3");
					default:
						break;
				}
				break;
			#endregion
			#region lobby int things
			// Single-number lobby settings; the value may be an int literal or an int variable and
			// goes to operand 1. Whether the number is acceptable, such as being a dropdown item
			// or lying in the seed range, is checked only by Execute.
			case "SetNumberOfPlanets":
			case "SetMapSeed":
			case "SetAutoAIPMagnitude":
			case "SetAutoAIPInterval":
			case "SetFirstAIHandicap":
			case "SetSecondAIHandicap":
			case "SetShowUnexploredPlanets":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
				switch (FirstSymbol)
				{
					case "SetNumberOfPlanets":
						OperationObject.ChangeType = TextScenarioChangeType.SetNumberOfPlanets;
						break;
					case "SetMapSeed":
						OperationObject.ChangeType = TextScenarioChangeType.SetMapSeed;
						break;
					case "SetAutoAIPMagnitude":
						OperationObject.ChangeType = TextScenarioChangeType.SetAutoAIPMagnitude;
						break;
					case "SetAutoAIPInterval":
						OperationObject.ChangeType = TextScenarioChangeType.SetAutoAIPInterval;
						break;
					case "SetFirstAIHandicap":
						OperationObject.ChangeType = TextScenarioChangeType.SetFirstAIHandicap;
						break;
					case "SetSecondAIHandicap":
						OperationObject.ChangeType = TextScenarioChangeType.SetSecondAIHandicap;
						break;
					case "SetShowUnexploredPlanets":
						OperationObject.ChangeType = TextScenarioChangeType.SetShowUnexploredPlanets;
						break;
				}
				if (ParameterSymbols.Count != 1)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 1 parameter, found " + ParameterSymbols.Count);
				//param 1 is the int expression value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand1Source = TextScenarioOperandSource.Int1;
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand1Source = TextScenarioOperandSource.IntVariable1;
						OperationObject.IntVariable1Name = ParameterSymbols[0];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 1");
					default:
						break;
				}
				break;
			// Difficulty takes two int parts, which Execute combines with FInt.FromParts and then
			// looks up in the difficulty dropdown.
			case "SetFirstAIDifficulty":
			case "SetSecondAIDifficulty":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
				switch (FirstSymbol)
				{
					case "SetFirstAIDifficulty":
						OperationObject.ChangeType = TextScenarioChangeType.SetFirstAIDifficulty;
						break;
					case "SetSecondAIDifficulty":
						OperationObject.ChangeType = TextScenarioChangeType.SetSecondAIDifficulty;
						break;
				}
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				//param 1 is the int expression value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand1Source = TextScenarioOperandSource.Int1;
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand1Source = TextScenarioOperandSource.IntVariable1;
						OperationObject.IntVariable1Name = ParameterSymbols[0];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 1");
					default:
						break;
				}
				//param 2 is the Int2 expression value we want to set it to
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand2Source = TextScenarioOperandSource.Int2;
						OperationObject.Int2 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand2Source = TextScenarioOperandSource.IntVariable2;
						OperationObject.IntVariable2Name = ParameterSymbols[1];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 2");
					default:
						break;
				}
				break;
			// Enum-valued settings take one quoted name. expectedType records which enum the name
			// belongs to, so that EvaluateIntOperand can parse String1 into that enum's integer
			// value when the operation runs.
			case "SetMapStyle":
			case "SetCampaignType":
			case "SetShipDifficulty":
			case "SetCombatStyle":
			case "SetUnitCapScale":
			case "SetFogOfWarType":
			case "SetFirstAIType":
			case "SetSecondAIType":
			case "AddAIModifier":
			case "RemoveAIModifier":
			case "AddOptionalShipCategory":
			case "RemoveOptionalShipCategory":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
				TextScenarioOperandSource expectedType = TextScenarioOperandSource.None;
				switch (FirstSymbol)
				{
					case "SetMapStyle":
						OperationObject.ChangeType = TextScenarioChangeType.SetMapStyle;
						expectedType = TextScenarioOperandSource.MapStyleLiteral;
						break;
					case "SetCampaignType":
						OperationObject.ChangeType = TextScenarioChangeType.SetCampaignType;
						expectedType = TextScenarioOperandSource.CampaignTypeLiteral;
						break;
					case "SetShipDifficulty":
						OperationObject.ChangeType = TextScenarioChangeType.SetShipDifficulty;
						expectedType = TextScenarioOperandSource.ShipDifficultyLiteral;
						break;
					case "SetCombatStyle":
						OperationObject.ChangeType = TextScenarioChangeType.SetCombatStyle;
						expectedType = TextScenarioOperandSource.CombatStyleLiteral;
						break;
					case "SetUnitCapScale":
						OperationObject.ChangeType = TextScenarioChangeType.SetUnitCapScale;
						expectedType = TextScenarioOperandSource.UnitCapScaleTypeLiteral;
						break;
					case "SetFogOfWarType":
						OperationObject.ChangeType = TextScenarioChangeType.SetFogOfWarType;
						expectedType = TextScenarioOperandSource.FogOfWarTypeLiteral;
						break;
					case "SetFirstAIType":
						OperationObject.ChangeType = TextScenarioChangeType.SetFirstAIType;
						expectedType = TextScenarioOperandSource.AITypeLiteral;
						break;
					case "SetSecondAIType":
						OperationObject.ChangeType = TextScenarioChangeType.SetSecondAIType;
						expectedType = TextScenarioOperandSource.AITypeLiteral;
						break;
					case "AddAIModifier":
						OperationObject.ChangeType = TextScenarioChangeType.AddAIModifier;
						expectedType = TextScenarioOperandSource.AIModifierLiteral;
						break;
					case "RemoveAIModifier":
						OperationObject.ChangeType = TextScenarioChangeType.RemoveAIModifier;
						expectedType = TextScenarioOperandSource.AIModifierLiteral;
						break;
					case "AddOptionalShipCategory":
						OperationObject.ChangeType = TextScenarioChangeType.AddOptionalShipCategory;
						expectedType = TextScenarioOperandSource.OptionalShipCategoryLiteral;
						break;
					case "RemoveOptionalShipCategory":
						OperationObject.ChangeType = TextScenarioChangeType.RemoveOptionalShipCategory;
						expectedType = TextScenarioOperandSource.OptionalShipCategoryLiteral;
						break;
				}
				if (ParameterSymbols.Count != 1)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 1 parameter, found " + ParameterSymbols.Count);
				//param 1 is the enum we're going to pass in as a string literal
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal as parameter 1");
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.Operand1Source = expectedType;
						OperationObject.String1 = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
				}
				break;
			#endregion
			#region minor faction/player ai plot things
			// Intensity settings take a quoted faction or plot name as operand 1 and an int
			// literal or variable as operand 2, held in Int2 or IntVariable2. The XML form
			// defaults the intensity to Int1 instead.
			case "SetMinorFactionIntensity":
			case "SetFirstAIPlayerAIPlotIntensity":
			case "SetSecondAIPlayerAIPlotIntensity":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
				TextScenarioOperandSource expectedType3 = TextScenarioOperandSource.None;
				switch (FirstSymbol)
				{
					case "SetMinorFactionIntensity":
						OperationObject.ChangeType = TextScenarioChangeType.SetMinorFactionIntensity;
						expectedType3 = TextScenarioOperandSource.MinorFactionLiteral;
						break;
					case "SetFirstAIPlayerAIPlotIntensity":
						OperationObject.ChangeType = TextScenarioChangeType.SetFirstPlayerAIPlotIntensity;
						expectedType3 = TextScenarioOperandSource.AIPlotLiteral;
						break;
					case "SetSecondAIPlayerAIPlotIntensity":
						OperationObject.ChangeType = TextScenarioChangeType.SetSecondPlayerAIPlotIntensity;
						expectedType3 = TextScenarioOperandSource.AIPlotLiteral;
						break;
				}
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				//param 1 is the enum we're going to pass in as a string literal
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept a string literal as parameter 1");
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						OperationObject.Operand1Source = expectedType3;
						OperationObject.String1 = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
						break;
				}
				//param 2 is the intensity value
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand2Source = TextScenarioOperandSource.Int2;
						OperationObject.Int2 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand2Source = TextScenarioOperandSource.IntVariable2;
						OperationObject.IntVariable2Name = ParameterSymbols[1];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 2");
					default:
						break;
				}
				break;
			#endregion
			#region no-params lobby things
			// The ChangeType is found by comparing each enum member's name with the statement
			// name, so every symbol in this case list must be spelled exactly like a
			// TextScenarioChangeType member. Otherwise ChangeType stays None, and Execute's
			// ChangeLobby switch then changes nothing and returns Success.
			case "AddAllOptionalShipCategories":
			case "RemoveAllOptionalShipCategories":
			case "RemoveAllAIModifiers":
			case "RemoveAllFirstPlayerAIPlots":
			case "RemoveAllSecondPlayerAIPlots":
			case "RemoveAllMinorFactions":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
				for (TextScenarioChangeType i = TextScenarioChangeType.SetNumberOfPlanets; i < TextScenarioChangeType._Count; i++)
				{
					if (i.ToString().Equals(FirstSymbol))
					{
						OperationObject.ChangeType = i;
						break;
					}
				}
				if (ParameterSymbols.Count != 0)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 0 parameters, found " + ParameterSymbols.Count);
				break;
			// Uses the same name lookup as above. The single parameter has its first and last
			// characters stripped and is kept in String1, where Execute expects Normal,
			// ShowButLock or LockAndDoNotShow in any case.
			case "SetAccessibilityOf_FirstAIType":
			case "SetAccessibilityOf_SecondAIType":
			case "SetAccessibilityOf_FirstAIDifficulty":
			case "SetAccessibilityOf_SecondAIDifficulty":
			case "SetAccessibilityOf_FirstAIHandicap":
			case "SetAccessibilityOf_SecondAIHandicap":
			case "SetAccessibilityOf_MinorFactions":
			case "SetAccessibilityOf_AIModifiers":
			case "SetAccessibilityOf_AutoAIP":
			case "SetAccessibilityOf_FirstPlayerAIPlots":
			case "SetAccessibilityOf_SecondPlayerAIPlots":
				{
					OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.ChangeLobby];
					for (TextScenarioChangeType i = TextScenarioChangeType.SetNumberOfPlanets; i < TextScenarioChangeType._Count; i++)
					{
						if (i.ToString().Equals(FirstSymbol))
						{
							OperationObject.ChangeType = i;
							break;
						}
					}
					if (ParameterSymbols.Count != 1)
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 1 parameters, found " + ParameterSymbols.Count);
					OperationObject.Operand1Source = TextScenarioOperandSource.String1;
					OperationObject.String1 = GetActualStringLiteralFromParsedText(ParameterSymbols[0]);
					break;
				}
			#endregion
			#region loop control
			// Loop control statements carry no data; Execute just returns the matching signal for
			// an enclosing Loop to act on.
			case "TerminateLoop":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.TerminateLoop];
				break;
			case "SkipToNextLoopIteration":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.GoBackToStartOfLoop];
				break;
			#endregion
			#region Condition ops
			// Comparisons read the left side from operand 1 and the right side from operand 2,
			// each an int literal or a variable. GrammarVersion2_CreateFromString reads the body
			// afterwards and fills only IfTrue, so this grammar has no else branch.
			case "IfLeftIntEqualToRightInt":
			case "IfLeftIntNotEqualToRightInt":
			case "IfLeftIntLessThanRightInt":
			case "IfLeftIntLessThanOrEqualToRightInt":
			case "IfLeftIntGreaterThanOrEqualToRightInt":
			case "IfLeftIntGreaterThanRightInt":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.IfElseBranch];
				switch (FirstSymbol)
				{
					case "IfLeftIntEqualToRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.EqualTo;
						break;
					case "IfLeftIntNotEqualToRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.NotEqualTo;
						break;
					case "IfLeftIntLessThanRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.LessThan;
						break;
					case "IfLeftIntLessThanOrEqualToRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.LessThanOrEqualTo;
						break;
					case "IfLeftIntGreaterThanOrEqualToRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.GreaterThanOrEqualTo;
						break;
					case "IfLeftIntGreaterThanRightInt":
						OperationObject.IntComparisonType = TextScenarioIntComparisonType.GreaterThan;
						break;
				}
				if (ParameterSymbols.Count != 2)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 2 parameters, found " + ParameterSymbols.Count);
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand1Source = TextScenarioOperandSource.Int1;
						OperationObject.Int1 = Convert.ToInt32(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand1Source = TextScenarioOperandSource.IntVariable1;
						OperationObject.IntVariable1Name = ParameterSymbols[0];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 1");
					default:
						break;
				}
				switch (GetCategoryOfParameter(ParameterSymbols[1]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.Operand2Source = TextScenarioOperandSource.Int2;
						OperationObject.Int2 = Convert.ToInt32(ParameterSymbols[1]);
						break;
					case TextScenarioOperation.ParameterCategory.Variable:
						OperationObject.Operand2Source = TextScenarioOperandSource.IntVariable2;
						OperationObject.IntVariable2Name = ParameterSymbols[1];
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' cannot accept a string literal as parameter 2");
					default:
						break;
				}
				break;
			#endregion
			#region Loop op
			// MaximumIterations must be an int literal, and a value of 0 or less gives no passes
			// when executed. This form sets no comparison, so only TerminateLoop, an outer signal
			// or the limit ends the loop.
			case "LoopForAtMostThisManyIterations":
				OperationObject.TypeData = TextScenarioOperationTypeData.Lookup[(int)TextScenarioOperationType.Loop];
				if (ParameterSymbols.Count != 1)
					throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' requires exactly 1 parameter, found " + ParameterSymbols.Count);
				switch (GetCategoryOfParameter(ParameterSymbols[0]))
				{
					case TextScenarioOperation.ParameterCategory.IntLiteral:
						OperationObject.MaximumIterations = Convert.ToInt32(ParameterSymbols[0]);
						break;
					case TextScenarioOperation.ParameterCategory.StringLiteral:
					case TextScenarioOperation.ParameterCategory.Variable:
						throw new Exception("GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols: operation '" + FirstSymbol + "' can only accept an int literal as parameter 1");
					default:
						break;
				}
				break;
			#endregion
			#endregion
			default:
				break;
		}
		// Only a matched case assigns TypeData, so null here means the symbol was unknown.
		if (OperationObject.TypeData == null)
		{
			ZenmevelDebugging.ZenmevelDebugLog("Unknown TextScenarioOperationType '" + FirstSymbol + "'", DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Drops the first and last characters, the quotes, so "abc" with its quotes becomes abc. The
	/// input must be at least two characters long or Substring throws.
	/// </summary>
	private static string GetActualStringLiteralFromParsedText(string ParsedText)
	{
		return ParsedText.Substring(1, ParsedText.Length - 2);
	}

	/// <summary>
	/// Classifies a raw parameter by its first character. A digit or minus means an int literal
	/// whose later characters must all be digits; a double quote means a string literal that must
	/// end with another double quote; anything else is a variable name of letters, digits and
	/// underscores. Examples: -12 is IntLiteral, "Int" is StringLiteral, my_var2 is Variable, while
	/// 4a, my-var and a lone double quote throw.
	/// </summary>
	private static TextScenarioOperation.ParameterCategory GetCategoryOfParameter(string ParameterSymbol)
	{
		if (ParameterSymbol.Length <= 0)
			throw new Exception("GetCategoryOfParameter: parameter length is zero");

		if (char.IsDigit(ParameterSymbol[0]) || ParameterSymbol[0] == '-')
		{
			for (int i = 1; i < ParameterSymbol.Length; i++)
			{
				if (!char.IsDigit(ParameterSymbol[i]))
					throw new Exception("GetCategoryOfParameter: invalid parameter encountered: " + ParameterSymbol + " , it starts with a digit or minus sign, denoting an int literal, but contains non-digit characters after the first character");
			}
			return TextScenarioOperation.ParameterCategory.IntLiteral;
		}
		else if (ParameterSymbol[0] == '"')
		{
			if (ParameterSymbol.Length <= 1 || ParameterSymbol[ParameterSymbol.Length - 1] != '"')
				throw new Exception("GetCategoryOfParameter: invalid parameter encountered: " + ParameterSymbol + " , it starts a double-quote character, denoting a string literal, but does not have a terminating double-quote character (double-quotes in the middle of the literal are considered part of it, it must end in a separate double-quote to be properly terminated)");
			return TextScenarioOperation.ParameterCategory.StringLiteral;
		}
		else
		{
			for (int i = 0; i < ParameterSymbol.Length; i++)
			{
				if (!char.IsDigit(ParameterSymbol[i]) && !char.IsLetter(ParameterSymbol[i]) && ParameterSymbol[i] != '_')
					throw new Exception("GetCategoryOfParameter: invalid parameter encountered: " + ParameterSymbol + " , it does not start with a digit, minus sign, or double-quote character, denoting a variable name, but contains characters that are not letters, digits, or the underscore character");
			}
			return TextScenarioOperation.ParameterCategory.Variable;
		}
	}

	/// <summary>
	/// Parses one statement from the start of OperationText: a name, a parenthesized
	/// comma-separated parameter list, then either ';' or, for Ifs and Loops, a braced body of
	/// further statements. Returns null when no name is found, after any syntax error reported
	/// through ProcessAssertionFailure, or when the name is unknown. Parameter errors found by the
	/// symbol parser are thrown, not returned as null.
	/// </summary>
	public static TextScenarioOperation GrammarVersion2_CreateFromString(string OperationText)
	{
		int readingFromIndex = 0;

		ReadWhitespace(OperationText, ref readingFromIndex);

		string firstSymbol = ReadNextSymbol(OperationText, ref readingFromIndex);
		if (firstSymbol.Length <= 0)
		{
			return null;
		}

		// Only these names take a body instead of a terminating ';', so this list must match the
		// If and Loop cases in the symbol parser.
		bool isIfOrLoop = false;
		switch (firstSymbol)
		{
			case "IfLeftIntEqualToRightInt":
			case "IfLeftIntNotEqualToRightInt":
			case "IfLeftIntLessThanRightInt":
			case "IfLeftIntLessThanOrEqualToRightInt":
			case "IfLeftIntGreaterThanOrEqualToRightInt":
			case "IfLeftIntGreaterThanRightInt":
			case "LoopForAtMostThisManyIterations":
				isIfOrLoop = true;
				break;
		}

		ReadWhitespace(OperationText, ref readingFromIndex);

		if (!ReadOpeningOfParameterList(OperationText, ref readingFromIndex))
		{
			ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: syntax error, operation name must be followed by a paramter list (which starts with the '(' character)");
			return null;
		}

		List<string> parameterSymbols = new List<string>();

		string readString;
		// Each pass tries ')' first, so an empty () ends at once; from the second parameter on, a
		// ',' is required before the symbol. For example, (5, x) yields the symbols 5 and x, while
		// (5 x) fails at x because no comma precedes it.
		while (true)
		{
			if (ReadCloseOfParameterList(OperationText, ref readingFromIndex))
			{
				break;
			}

			if (parameterSymbols.Count > 0 && !ReadParameterListDelimiter(OperationText, ref readingFromIndex))
			{
				ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: syntax error, ',' expected between parameters in parameter list");
				return null;
			}

			ReadWhitespace(OperationText, ref readingFromIndex);

			readString = ReadNextSymbol(OperationText, ref readingFromIndex);
			if (readString.Length <= 0)
			{
				ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: syntax error, parameter list or ')' expected after '('");
				return null;
			}
			
			parameterSymbols.Add(readString);
		}

		// Whitespace before the ';' is allowed because ReadCloseOfStatement skips it.
		if (!isIfOrLoop)
		{
			if (!ReadCloseOfStatement(OperationText, ref readingFromIndex))
			{
				ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: syntax error, ';' expected after parameter list");
				return null;
			}
		}

		TextScenarioOperation textScenarioOperation = new TextScenarioOperation();
		// The boolean result is not used; the TypeData check right after covers the unknown-name
		// case.
		GrammarVersion2_ParseTextScenarioOperationFromFirstSymbolAndParameterSymbols(firstSymbol, parameterSymbols, textScenarioOperation);

		if (textScenarioOperation.TypeData == null)
		{
			return null;
		}

		// Body statements are parsed by TextScenario.ReadOperationFromString, which shares this
		// method's index by ref. After each statement the index sits past it, so the loop can test
		// for '}' again, and nested Ifs and Loops recurse the same way. Every body statement is
		// added to IfTrue.
		if (isIfOrLoop)
		{
			ReadWhitespace(OperationText, ref readingFromIndex);
			if (!ReadOpeningOfOperationBody(OperationText, ref readingFromIndex))
			{
				ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: syntax error, If/Loop must be followed by a body (0 or more operations enclosed between '{' and '}')");
				return null;
			}

			while (true)
			{
				if (ReadCloseOfOperationBody(OperationText, ref readingFromIndex))
				{
					break;
				}

				TextScenarioOperation textScenarioOperationInBody = TextScenario.ReadOperationFromString("(parsing body of operation, script name not available)", OperationText, ref readingFromIndex);

				if (textScenarioOperationInBody != null)
				{
					textScenarioOperation.AddOperationToPerformIfConditionIsTrue(textScenarioOperationInBody);
				}
				else
				{
					ZenmevelDebugging.ProcessAssertionFailure("TextScenarioOperation::GrammarVersion2_CreateFromString: If/Loop body must be terminated by a '}' (this error is also generated if the body cannot be parsed into a sequence of operations, see earlier log messages)");
					return null;
				}
			}
		}

		textScenarioOperation.DebugOriginalXml = OperationText;
		return textScenarioOperation;
	}

	/// <summary>
	/// Skips whitespace, consumes a '}' and returns true. On any other character it returns false
	/// with the index left on that character, after the whitespace is consumed, and it also returns
	/// false at end of text. The other single-character readers below work the same way for their
	/// own character, so a failed try can be followed by another token read at the same position.
	/// </summary>
	private static bool ReadCloseOfOperationBody(string OperationText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < OperationText.Length)
		{
			char currentChar = OperationText[ReadingFromIndex];
			switch (currentChar)
			{
				case '}':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Called once for each If or Loop, so the '{' may come after any whitespace, including line
	/// breaks, that follows the parameter list.
	/// </summary>
	private static bool ReadOpeningOfOperationBody(string OperationText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < OperationText.Length)
		{
			char currentChar = OperationText[ReadingFromIndex];
			switch (currentChar)
			{
				case '{':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Called only before the second and later parameters, so a leading comma as in (,5) is never
	/// consumed here and instead fails as an empty symbol.
	/// </summary>
	private static bool ReadParameterListDelimiter(string ScriptText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < ScriptText.Length)
		{
			char currentChar = ScriptText[ReadingFromIndex];
			switch (currentChar)
			{
				case ',':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Used only for statements without a body; when it fails the caller reports the error and
	/// returns null.
	/// </summary>
	private static bool ReadCloseOfStatement(string ScriptText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < ScriptText.Length)
		{
			char currentChar = ScriptText[ReadingFromIndex];
			switch (currentChar)
			{
				case ';':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Tried before each parameter, which lets both () and a list ended after its last parameter
	/// finish the loop.
	/// </summary>
	private static bool ReadCloseOfParameterList(string ScriptText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < ScriptText.Length)
		{
			char currentChar = ScriptText[ReadingFromIndex];
			switch (currentChar)
			{
				case ')':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Must find '(' right after the name and optional whitespace; a name with no parameter list is
	/// a syntax error.
	/// </summary>
	private static bool ReadOpeningOfParameterList(string ScriptText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < ScriptText.Length)
		{
			char currentChar = ScriptText[ReadingFromIndex];
			switch (currentChar)
			{
				case '(':
					ReadingFromIndex++;
					return true;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						ReadingFromIndex++;
						continue;
					}
					else
					{
						return false;
					}
			}
		}
		return false;
	}

	/// <summary>
	/// Advances past whitespace as char.IsWhiteSpace defines it, so tabs and line breaks count, and
	/// stops at the first other character or at the end.
	/// </summary>
	private static void ReadWhitespace(string ScriptText, ref int ReadingFromIndex)
	{
		while (ReadingFromIndex < ScriptText.Length)
		{
			if (char.IsWhiteSpace(ScriptText[ReadingFromIndex]))
			{
				ReadingFromIndex++;
				continue;
			}
			else
			{
				return;
			}
		}
	}

	/// <summary>
	/// Reads a run of letters, digits, underscores and double quotes and stops, without consuming
	/// it, at '(', ')', ',' or whitespace. Returns the empty string at end of text, when the first
	/// character is a stopper, or after reporting any other character through
	/// ProcessAssertionFailure. For example, at the start of SetMapSeed(42); it returns SetMapSeed
	/// and leaves the index on '('.
	/// </summary>
	private static string ReadNextSymbol(string ScriptText, ref int ReadingFromIndex)
	{
		if (!(ReadingFromIndex < ScriptText.Length))
		{
			return "";
		}

		int startReadingFromIndex = ReadingFromIndex;

		bool doneReading = false;
		char currentChar;
		while (ReadingFromIndex < ScriptText.Length)
		{
			currentChar = ScriptText[ReadingFromIndex];
			switch (currentChar)
			{
				case '(':
				case ')':
				case ',':
					doneReading = true;
					break;
				default:
					if (char.IsWhiteSpace(currentChar))
					{
						doneReading = true;
					}
					else if (!char.IsDigit(currentChar) && !char.IsLetter(currentChar) && currentChar != '_' && currentChar != '"')
					{
						ZenmevelDebugging.ProcessAssertionFailure("ReadNextSymbol: syntax error: character '" + currentChar + "' encountered where a symbol was expected; symbols must be composed of letters, digits, the underscore character, or (if it is a string literal) the double-quote character.");
						return "";
					}

					break;
			}
			if (doneReading)
			{
				break;
			}
			ReadingFromIndex++;
			continue;
		}

		int length = ReadingFromIndex - startReadingFromIndex;
		if (!(length > 0))
		{
			return "";
		}

		return ScriptText.Substring(startReadingFromIndex, length);
	}

	/// <summary>
	/// Default operand-1 source for XML tags named after a ChangeType. Numeric settings read Int1,
	/// enum-valued settings read a member name from String1 through the matching literal source,
	/// and accessibility settings read the keyword from String1. Any other change type gives None,
	/// leaving the Operand1 attribute or the GetRandom default to decide.
	/// </summary>
	private static TextScenarioOperandSource GetImplicitOperand1SourceBasedOnChangeType(TextScenarioChangeType ChangeTypeFromNodeName)
	{
		switch (ChangeTypeFromNodeName)
		{
			case TextScenarioChangeType.SetNumberOfPlanets:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetMapStyle:
				return TextScenarioOperandSource.MapStyleLiteral;
			case TextScenarioChangeType.SetCampaignType:
				return TextScenarioOperandSource.CampaignTypeLiteral;
			case TextScenarioChangeType.SetMapSeed:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetShipDifficulty:
				return TextScenarioOperandSource.ShipDifficultyLiteral;
			case TextScenarioChangeType.AddOptionalShipCategory:
				return TextScenarioOperandSource.OptionalShipCategoryLiteral;
			case TextScenarioChangeType.RemoveOptionalShipCategory:
				return TextScenarioOperandSource.OptionalShipCategoryLiteral;
			case TextScenarioChangeType.SetCombatStyle:
				return TextScenarioOperandSource.CombatStyleLiteral;
			case TextScenarioChangeType.SetUnitCapScale:
				return TextScenarioOperandSource.UnitCapScaleTypeLiteral;
			case TextScenarioChangeType.SetFogOfWarType:
				return TextScenarioOperandSource.FogOfWarTypeLiteral;
			case TextScenarioChangeType.SetMinorFactionIntensity:
				return TextScenarioOperandSource.MinorFactionLiteral;
			case TextScenarioChangeType.AddAIModifier:
				return TextScenarioOperandSource.AIModifierLiteral;
			case TextScenarioChangeType.RemoveAIModifier:
				return TextScenarioOperandSource.AIModifierLiteral;
			case TextScenarioChangeType.SetAutoAIPMagnitude:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetAutoAIPInterval:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetFirstPlayerAIPlotIntensity:
				return TextScenarioOperandSource.AIPlotLiteral;
			case TextScenarioChangeType.SetSecondPlayerAIPlotIntensity:
				return TextScenarioOperandSource.AIPlotLiteral;
			case TextScenarioChangeType.SetFirstAIType:
				return TextScenarioOperandSource.AITypeLiteral;
			case TextScenarioChangeType.SetSecondAIType:
				return TextScenarioOperandSource.AITypeLiteral;
			case TextScenarioChangeType.SetShowUnexploredPlanets:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetFirstAIDifficulty:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetSecondAIDifficulty:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetFirstAIHandicap:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetSecondAIHandicap:
				return TextScenarioOperandSource.Int1;

			case TextScenarioChangeType.SetAccessibilityOf_FirstAIType:
			case TextScenarioChangeType.SetAccessibilityOf_SecondAIType:
			case TextScenarioChangeType.SetAccessibilityOf_FirstAIDifficulty:
			case TextScenarioChangeType.SetAccessibilityOf_SecondAIDifficulty:
			case TextScenarioChangeType.SetAccessibilityOf_FirstAIHandicap:
			case TextScenarioChangeType.SetAccessibilityOf_SecondAIHandicap:
			case TextScenarioChangeType.SetAccessibilityOf_MinorFactions:
			case TextScenarioChangeType.SetAccessibilityOf_AIModifiers:
			case TextScenarioChangeType.SetAccessibilityOf_AutoAIP:
			case TextScenarioChangeType.SetAccessibilityOf_FirstPlayerAIPlots:
			case TextScenarioChangeType.SetAccessibilityOf_SecondPlayerAIPlots:
				return TextScenarioOperandSource.String1;
			default:
				return TextScenarioOperandSource.None;
		}
	}

	/// <summary>
	/// Default operand-2 source for XML alias tags. Intensity settings take the intensity from
	/// Int1, which does not clash with the name kept in String1, and difficulty settings take their
	/// second part from Int2; every other type has no second operand.
	/// </summary>
	private static TextScenarioOperandSource GetImplicitOperand2SourceBasedOnChangeType(TextScenarioChangeType ChangeTypeFromNodeName)
	{
		switch (ChangeTypeFromNodeName)
		{
			case TextScenarioChangeType.SetMinorFactionIntensity:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetFirstPlayerAIPlotIntensity:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetSecondPlayerAIPlotIntensity:
				return TextScenarioOperandSource.Int1;
			case TextScenarioChangeType.SetFirstAIDifficulty:
				return TextScenarioOperandSource.Int2;
			case TextScenarioChangeType.SetSecondAIDifficulty:
				return TextScenarioOperandSource.Int2;
		}
		return TextScenarioOperandSource.None;
	}

	/// <summary>
	/// This static method parses the XmlNode.Name string because the operation type is encoded in tag names rather than as attribute values.
	/// Tag names that match a ChangeType (e.g. <SetFirstAIType/>) are aliases for a ChangeLobby operation; the alias value is encoded into the outputs
	/// that are passed by reference as inout parameters to this function
	/// </summary>
	/// <param name="Value">The XML tag's name field that will be parsed to initialize the TextScenarioOperation</param>
	/// <param name="ChangeTypeOrNone">Output: the ChangeType encoded by an alias tag name, otherwise unchanged.</param>
	/// <param name="Operand1Type">Output: set to GamestateInt1 if it is the special GetRandom alias, otherwise unchanged.</param>
	/// <param name="GamestateIntInput1Type">Output: set to TextScenarioIntGamestateInputType.RandomInt if it is the special GetRandom alias, otherwise unchanged.</param>
	/// <param name="IsIfElseBranchWithNoElse">Output: set to true if it is the special If alias, otherwise unchanged.</param>
	public static TextScenarioOperationType ParseTextScenarioOperationTypeFromString(string Value,
									   ref TextScenarioChangeType ChangeTypeOrNone,
									   ref TextScenarioOperandSource Operand1Type,
									   ref TextScenarioIntGamestateInputType GamestateIntInput1Type,
									   ref bool IsIfElseBranchWithNoElse)
	{
		// Exact, case-sensitive matches are tried first against operation type names and then
		// against change type names, so a name found in both resolves to the operation type. Only
		// when both loops fail are GetRandom and If compared, and those comparisons ignore case.
		for (TextScenarioOperationType type = TextScenarioOperationType.DeclareAndInitializeVariable; type < TextScenarioOperationType._Count; type++)
		{
			if (type.ToString().Equals(Value))
				return type;
		}
		for (TextScenarioChangeType type = TextScenarioChangeType.SetNumberOfPlanets; type < TextScenarioChangeType._Count; type++)
		{
			if (type.ToString().Equals(Value))
			{
				ChangeTypeOrNone = type;
				return TextScenarioOperationType.ChangeLobby;
			}
		}
		if (Value.Equals("GetRandom", StringComparison.InvariantCultureIgnoreCase))
		{
			Operand1Type = TextScenarioOperandSource.GamestateInt1;
			GamestateIntInput1Type = TextScenarioIntGamestateInputType.RandomInt;
			return TextScenarioOperationType.ChangeVariable;
		}
		else if (Value.Equals("If", StringComparison.InvariantCultureIgnoreCase))
		{
			IsIfElseBranchWithNoElse = true;
			return TextScenarioOperationType.IfElseBranch;
		}
		else
		{
			// Unknown names are logged and reported as None rather than throwing, with the ref
			// outputs left unchanged.
			ZenmevelDebugging.ZenmevelDebugLog("Unknown TextScenarioOperationType '" + Value + "'", DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
			return TextScenarioOperationType.None;
		}
	}
	#endregion

	/// <summary>
	/// Writes a multi-line report to the lobby setup script log: a header with the line when known,
	/// plus the position only when the line is also known, then the message and the operation's
	/// stored source text. It does not throw; the ChangeLobby cases of Execute return Error after
	/// calling it.
	/// </summary>
	public void LogError(string Message)
	{
		ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
		buffer.Add("------Error Encountered Executing Operation node");
		if (this.LineNumber != -1)
		{
			buffer.Add(" at line ");
			buffer.Add(this.LineNumber);
			if (this.LinePosition != -1)
			{
				buffer.Add(", position ");
				buffer.Add(this.LinePosition);
			}
		}
		buffer.Add(Environment.NewLine);
		buffer.Add("---Error message as follows:");
		buffer.Add(Environment.NewLine);
		buffer.Add(Message);
		buffer.Add(Environment.NewLine);
		buffer.Add(Environment.NewLine);
		buffer.Add("---Original XML of Operation node as follows:");
		buffer.Add(Environment.NewLine);
		buffer.Add(this.DebugOriginalXml);

		ZenmevelDebugging.ZenmevelDebugLog(buffer.ToString(), DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
	}

	/// <summary>
	/// Returns Success, Error, or one of the signals TerminateLoop, GoBackToStartOfLoop and
	/// TerminateScript for an enclosing operation to act on. Rejected lobby values are logged and
	/// returned as Error, while malformed operations and undeclared variables throw. Every
	/// exception is logged with this operation's source text and rethrown, so each enclosing
	/// Execute on the way up logs its own text as well.
	/// </summary>
	public OperationExecutionResultType Execute(TextScenario Scenario)
	{
		try
		{
			switch (this.TypeData.Type)
			{
				case TextScenarioOperationType.DeclareAndInitializeVariable:
					{
						switch (this.NewVariableType)
						{
							case TextScenarioVariableType.None:
								throw new Exception("TextScenarioOperation.Execute(): operation type DeclareAndInitializeVariable had NewVariableType == None.");
							case TextScenarioVariableType.Int:
								// Names must be unique across both int and string variables, so an
								// existing int blocks a string of the same name and the other way
								// round.
								if (this.TargetVariableName == "")
									throw new Exception("TextScenarioOperation.Execute(): operation type DeclareAndInitializeVariable had TargetVariableName equal to the empty string.");
								if (Scenario.GetIntVariableByUniqueName(this.TargetVariableName) != null ||
									Scenario.GetStringVariableByUniqueName(this.TargetVariableName) != null)
									throw new Exception("TextScenarioOperation.Execute(): operation type DeclareAndInitializeVariable had TargetVariableName equal to '" + this.TargetVariableName + "' which had already been declared");
								TextScenarioIntVariable intVariable = TextScenarioIntVariable.Create();
								intVariable.UniqueName = this.TargetVariableName;
								// Worked example: Operand1Source Int1 with Int1 = 5,
								// Operand2Source None and operator None. Operand 2 evaluates to 0,
								// the None operator returns operand 1, and the new variable starts
								// at 5.
								int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
								int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
								int expressionValue = EvaluateIntExpression(Scenario, operand1Value, operand2Value);
								intVariable.IntValue = expressionValue;
								// Variables are appended to the scenario's list, so the name check
								// above is the only guard against duplicates here.
								Scenario.DeclaredIntVariables.Add(intVariable);
								ZenmevelDebugging.ZenmevelDebugLog("Declared int variable '" + intVariable.UniqueName + "' = " + intVariable.IntValue + "\n\n" + this.DebugOriginalXml, DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
								break;
							case TextScenarioVariableType.String:
								if (this.TargetVariableName == "")
									throw new Exception("TextScenarioOperation.Execute(): operation type DeclareAndInitializeVariable had TargetVariableName equal to the empty string.");
								if (Scenario.GetIntVariableByUniqueName(this.TargetVariableName) != null ||
									Scenario.GetStringVariableByUniqueName(this.TargetVariableName) != null)
									throw new Exception("TextScenarioOperation.Execute(): operation type DeclareAndInitializeVariable had TargetVariableName equal to '" + this.TargetVariableName + "' which had already been declared");
								TextScenarioStringVariable stringVariable = TextScenarioStringVariable.Create();
								stringVariable.UniqueName = this.TargetVariableName;
								string operand1Value2 = EvaluateStringOperand(Scenario, this.Operand1Source);
								string operand2Value2 = EvaluateStringOperand(Scenario, this.Operand2Source);
								string expressionValue2 = EvaluateStringExpression(Scenario, operand1Value2, operand2Value2);
								stringVariable.StringValue = expressionValue2;
								Scenario.DeclaredStringVariables.Add(stringVariable);
								ZenmevelDebugging.ZenmevelDebugLog("Declared string variable '" + stringVariable.UniqueName + "' = " + stringVariable.StringValue + "\n\n" + this.DebugOriginalXml, DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
								break;
						}
						break;
					}
				case TextScenarioOperationType.ChangeVariable:
					{
						if (this.TargetVariableName == "")
							throw new Exception("TextScenarioOperation.Execute(): operation type ChangeVariable had TargetVariableName equal to the empty string.");

						// The int lookup wins when both match. Since declaration keeps names
						// unique across both kinds, at most one lookup succeeds. The log line is
						// written before the assignment, so it shows old => new.
						TextScenarioIntVariable intVariable = Scenario.GetIntVariableByUniqueName(this.TargetVariableName);
						TextScenarioStringVariable stringVariable = Scenario.GetStringVariableByUniqueName(this.TargetVariableName);
						if (intVariable != null)
						{
							int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
							int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
							int expressionValue = EvaluateIntExpression(Scenario, operand1Value, operand2Value);
							ZenmevelDebugging.ZenmevelDebugLog("Changed int variable '" + intVariable.UniqueName + "' : " + intVariable.IntValue + " => " + expressionValue + "\n\n" + this.DebugOriginalXml, DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
							intVariable.IntValue = expressionValue;
						}
						else if (stringVariable != null)
						{
							string operand1Value = EvaluateStringOperand(Scenario, this.Operand1Source);
							string operand2Value = EvaluateStringOperand(Scenario, this.Operand2Source);
							string expressionValue = EvaluateStringExpression(Scenario, operand1Value, operand2Value);
							ZenmevelDebugging.ZenmevelDebugLog("Changed string variable '" + stringVariable.UniqueName + "' : " + stringVariable.StringValue + " => " + expressionValue + "\n\n" + this.DebugOriginalXml, DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
							stringVariable.StringValue = expressionValue;
						}
						else
						{
							throw new Exception("TextScenarioOperation.Execute(): operation type ChangeVariable but TargetVariableName '" + this.TargetVariableName + "' not declared as either int or string.");
						}

						break;
					}
				case TextScenarioOperationType.DeclareNamedSequenceOfOperations:
					{
						if (this.TargetVariableName == "")
							throw new Exception("TextScenarioOperation.Execute(): operation type DeclareNamedSequenceOfOperations had UniqueName equal to the empty string.");
						// A sequence name may be declared only once per scenario. Declaring only
						// stores the body; nothing in it runs until an
						// ExecuteNamedSequenceOfOperations names it.
						if (Scenario.GetNamedSequenceOfOperationsByUniqueName(this.TargetVariableName) != null)
							throw new Exception("TextScenarioOperation.Execute(): operation type DeclareNamedSequenceOfOperations had UniqueName equal to '" + this.TargetVariableName + "' but that name has already been used for a previously declared sequence.");
						TextScenarioNamedSequenceOfOperations namedOperation = TextScenarioNamedSequenceOfOperations.Create();
						namedOperation.UniqueName = this.TargetVariableName;
						namedOperation.Operations = this.ContainedOperations;
						Scenario.DeclaredNamedSequencesOfOperations.Add(namedOperation);
						break;
					}
				case TextScenarioOperationType.ExecuteNamedSequenceOfOperations:
					{
						// The name is operand 1 evaluated as a string, so it may come from a
						// literal or from a string variable, and it is resolved only when this
						// runs.
						string sequenceName = EvaluateStringOperand(Scenario, this.Operand1Source);
						if (sequenceName == "")
							throw new Exception("TextScenarioOperation.Execute(): operation type ExecuteNamedSequenceOfOperations had first operand that evaluated to the empty string.");
						TextScenarioNamedSequenceOfOperations namedOperation = Scenario.GetNamedSequenceOfOperationsByUniqueName(sequenceName);
						if (namedOperation == null)
							throw new Exception("TextScenarioOperation.Execute(): operation type ExecuteNamedSequenceOfOperations had first operand evaluated to '" + sequenceName + "' , which did not match any declared named sequence of operations.");
						// Stops at the first Error or control signal and returns it unchanged, so
						// a TerminateLoop or GoBackToStartOfLoop inside a sequence reaches the
						// loop that ran the sequence. Success results go on to the next operation.
						for (int i = 0; i < namedOperation.Operations.Count; i++)
						{
							TextScenarioOperation contained = namedOperation.Operations[i];
							OperationExecutionResultType result = namedOperation.Operations[i].Execute(Scenario);
							if (result == OperationExecutionResultType.Error ||
								result == OperationExecutionResultType.TerminateLoop ||
								result == OperationExecutionResultType.TerminateScript ||
								result == OperationExecutionResultType.GoBackToStartOfLoop)
								return result;
						}
						break;
					}
				case TextScenarioOperationType.IfElseBranch:
				case TextScenarioOperationType.Loop:
					{
						// An IfElseBranch runs as a loop with a budget of one pass. The budget is
						// decremented before each pass, so MaximumIterations 3 gives passes with
						// the counter at 2, 1 and 0 and stops when it reaches -1, three passes at
						// most. A limit of 0 or less gives none.
						bool isLoop = this.TypeData.Type == TextScenarioOperationType.Loop;
						int iterations = isLoop ? this.MaximumIterations : 1;
						while (true)
						{
							iterations--;
							if (iterations < 0)
								break;

							bool conditionIsTrue;
							// Operands are evaluated afresh on every pass, so a Loop whose
							// condition reads a variable changed in its body sees the new value
							// each time.
							if (this.IntComparisonType != TextScenarioIntComparisonType.None)
							{
								int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
								int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
								conditionIsTrue = EvaluateIntComparison(Scenario, operand1Value, operand2Value);
							}
							else if (this.StringComparisonType != TextScenarioStringComparisonType.None)
							{
								string operand1Value = EvaluateStringOperand(Scenario, this.Operand1Source);
								string operand2Value = EvaluateStringOperand(Scenario, this.Operand2Source);
								conditionIsTrue = EvaluateStringComparison(Scenario, operand1Value, operand2Value);
							}
							else
							{
								if (isLoop)
									conditionIsTrue = true;	//a loop with no defined condition will always run until it hits its limit
								else
								{
									throw new Exception("TextScenarioOperation.Execute(): operation type IfElseBranch but both this.IntComparisonType and this.StringComparisonType are None; one must be specified.");
								}
							}

							if (conditionIsTrue)
							{
								if (this.IfTrue != null)
								{
									bool tryNextIteration = false;
									// Error and TerminateScript leave at once. A
									// GoBackToStartOfLoop inside a Loop's body sets
									// tryNextIteration, which skips the remaining body operations
									// and starts another pass. That pass still costs one unit of
									// the budget, so skipping cannot extend a Loop past its limit.
									for (int i = 0; i < this.IfTrue.Count; i++)
									{
										TextScenarioOperation contained = this.IfTrue[i];
										OperationExecutionResultType result = this.IfTrue[i].Execute(Scenario);
										switch (result)
										{
											case OperationExecutionResultType.Error:
											case OperationExecutionResultType.TerminateScript:
												return result;
											case OperationExecutionResultType.TerminateLoop:
												if (isLoop)
													return OperationExecutionResultType.Success;		//terminate loop but not whole script parent loop
												else
													return OperationExecutionResultType.TerminateLoop;  //pass termination signal up to parent loop (this if is not a loop itself)
											case OperationExecutionResultType.GoBackToStartOfLoop:
												if (!isLoop)
													return OperationExecutionResultType.GoBackToStartOfLoop;	//don't handle goto start of loop if we're a simple if/else branch, the parent is a loop, pass up the signal
												else
													tryNextIteration = true;
												break;
											default:
												break;
										}
										if (tryNextIteration)
											break;
									}
									// A body that finishes normally also falls through to the next
									// pass. For an If the single-pass budget is already spent, so
									// the next test ends the while.
									if (tryNextIteration)
										continue;
								}
							}
							else
							{
								// A false condition ends a Loop at once without running IfFalse.
								// For an If, IfFalse runs once, and an Error or any control signal
								// from it goes up unchanged.
								if (isLoop)
								{
									break;
								}
								if (this.IfFalse != null)
								{
									for (int i = 0; i < this.IfFalse.Count; i++)
									{
										TextScenarioOperation contained = this.IfFalse[i];
										OperationExecutionResultType result = this.IfFalse[i].Execute(Scenario);
										switch (result)
										{
											case OperationExecutionResultType.TerminateLoop:
											case OperationExecutionResultType.GoBackToStartOfLoop:
											case OperationExecutionResultType.Error:
											case OperationExecutionResultType.TerminateScript:
												return result;
											default:
												break;
										}
									}
								}
							}
						}
						break;
					}
				case TextScenarioOperationType.ChangeLobby:
					{
						// Each setting checks the evaluated value against what the lobby control
						// offers, through GetItems or a fixed range, before applying it. A
						// rejected value leaves the lobby unchanged and returns Error. A
						// ChangeType with no case here, including None, changes nothing and ends
						// in Success.
						switch (this.ChangeType)
						{
							case TextScenarioChangeType.SetNumberOfPlanets:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									// The planet count is accepted only if it is one of the
									// dropdown's int items, compared by value.
									if (!LobbyOptions.Instance.NumberOfPlanetsSelect.GetItems().Contains(operand1Value))
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in the number-of-planets dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.NumberOfPlanetsSelect.SetSelectedItem(operand1Value);
									break;
								}
							case TextScenarioChangeType.SetMapStyle:
								{
									// Enum-valued settings evaluate operand 1 to an int; with a
									// literal source, the member name in String1 becomes its
									// integer value. The dropdown entry is then fetched from the
									// type's Dictionary using that value.
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<MapStyleEntry> stylesList = LobbyOptions.Instance.MapStyleSelect.GetItems();
									for (int i = 0; i < stylesList.Count; i++)
										if ((int)stylesList[i].Style == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.MapStyleSelect.SetSelectedItem(MapStyleEntry.Dictionary[(MapStyle)operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetCampaignType:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<CampaignTypeData> typesList = LobbyOptions.Instance.CampaignTypeSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.CampaignTypeSelect.SetSelectedItem(CampaignTypeData.Dictionary[(CampaignType)operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetMapSeed:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									// Seeds outside 1 through 1999999999 are refused; an accepted
									// seed is written as text into the seed textbox.
									if (operand1Value < 1 || operand1Value > 1999999999)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', the valid range is 1 through 1999999999.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.MapSeedTextbox.SetText(operand1Value.ToString());
									break;
								}
							case TextScenarioChangeType.SetShipDifficulty:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<ShipDifficultyData> typesList = LobbyOptions.Instance.ShipDifficultySelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.ShipDifficultySelect.SetSelectedItem(ShipDifficultyData.Dictionary[(ShipDifficulty)operand1Value]);
									break;
								}
							case TextScenarioChangeType.AddOptionalShipCategory:
							case TextScenarioChangeType.RemoveOptionalShipCategory:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<OptionalShipCategoryData> typesList = LobbyOptions.Instance.OptionalShipCategoryToggleSet.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Category == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that toggle set.");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.AddOptionalShipCategory:
											// The toggle-set data Dictionary is keyed by the plain
											// integer, so no enum cast is needed here.
											LobbyOptions.Instance.OptionalShipCategoryToggleSet.AddSelectedItem(OptionalShipCategoryData.Dictionary[operand1Value]);
											break;
										case TextScenarioChangeType.RemoveOptionalShipCategory:
											LobbyOptions.Instance.OptionalShipCategoryToggleSet.RemoveSelectedItem(OptionalShipCategoryData.Dictionary[operand1Value]);
											break;
									}
									break;
								}
							// The add-all and remove-all forms take no operand, so no value check
							// is made before they run.
							case TextScenarioChangeType.AddAllOptionalShipCategories:
								LobbyOptions.Instance.OptionalShipCategoryToggleSet.SetAllSelected();
								break;
							case TextScenarioChangeType.RemoveAllOptionalShipCategories:
								LobbyOptions.Instance.OptionalShipCategoryToggleSet.ClearSelection();
								break;
							case TextScenarioChangeType.SetCombatStyle:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<CombatStyleData> typesList = LobbyOptions.Instance.CombatStyleSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.CombatStyleSelect.SetSelectedItem(CombatStyleData.Dictionary[(CombatStyle)operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetUnitCapScale:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<UnitCapScaleData> typesList = LobbyOptions.Instance.UnitCapScaleSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.UnitCapScaleSelect.SetSelectedItem(UnitCapScaleData.Dictionary[operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetFogOfWarType:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<FogOfWarTypeData> typesList = LobbyOptions.Instance.FogOfWarTypeSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.FogOfWarTypeSelect.SetSelectedItem(FogOfWarTypeData.Dictionary[(FogOfWarType)operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetMinorFactionIntensity:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									AIMinorFactionData match = null;
									List<AIMinorFactionData> typesList = LobbyOptions.Instance.MinorFactionToggleSet.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											match = typesList[i];
											break;
										}
									if (match == null)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that toggle set.");
										return OperationExecutionResultType.Error;
									}
									int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
									// Intensity must lie between 0 and the chosen entry's
									// MaximumIntensity, both ends included; with a maximum of 10,
									// both 0 and 10 pass and 11 fails.
									if (operand2Value < 0 || operand2Value > match.MaximumIntensity)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but second operand evaluated to '" + operand2Value + "', the allowable range for first operand '" + operand1Value + "' is 0 through " + match.MaximumIntensity + " (inclusive).");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.MinorFactionToggleSet.AddSelectedItem(match, operand2Value);
									break;
								}
							case TextScenarioChangeType.RemoveAllMinorFactions:
								LobbyOptions.Instance.MinorFactionToggleSet.ClearSelection();
								break;
							case TextScenarioChangeType.AddAIModifier:
							case TextScenarioChangeType.RemoveAIModifier:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<AIModifierData> typesList = LobbyOptions.Instance.AIModifierToggleSet.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that toggle set.");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.AddAIModifier:
											LobbyOptions.Instance.AIModifierToggleSet.AddSelectedItem(AIModifierData.Dictionary[operand1Value]);
											break;
										case TextScenarioChangeType.RemoveAIModifier:
											LobbyOptions.Instance.AIModifierToggleSet.RemoveSelectedItem(AIModifierData.Dictionary[operand1Value]);
											break;
									}
									break;
								}
							case TextScenarioChangeType.AddAllAIModifiers:
								LobbyOptions.Instance.AIModifierToggleSet.SetAllSelected();
								break;
							case TextScenarioChangeType.RemoveAllAIModifiers:
								LobbyOptions.Instance.AIModifierToggleSet.ClearSelection();
								break;
							case TextScenarioChangeType.SetAutoAIPMagnitude:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									// The auto-AI-progress dropdowns hold plain ints, so the
									// operand is compared with each item directly.
									List<int> typesList = LobbyOptions.Instance.AutoAIProgressAmountSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if (typesList[i] == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.AutoAIProgressAmountSelect.SetSelectedItem(operand1Value);
									break;
								}
							case TextScenarioChangeType.SetAutoAIPInterval:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<int> typesList = LobbyOptions.Instance.AutoAIProgressIntervalSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if (typesList[i] == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.AutoAIProgressIntervalSelect.SetSelectedItem(operand1Value);
									break;
								}
							case TextScenarioChangeType.SetFirstPlayerAIPlotIntensity:
							case TextScenarioChangeType.SetSecondPlayerAIPlotIntensity:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									AIPlotData match = null;
									List<AIPlotData> typesList = LobbyOptions.Instance.FirstAIPlayerPlotsToggleSet.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].Type == operand1Value)
										{
											match = typesList[i];
											break;
										}
									if (match == null)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that toggle set.");
										return OperationExecutionResultType.Error;
									}
									int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
									if (operand2Value < 0 || operand2Value > match.MaximumIntensity)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but second operand evaluated to '" + operand2Value + "', the allowable range for first operand '" + operand1Value + "' is 0 through " + match.MaximumIntensity + " (inclusive).");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.SetFirstPlayerAIPlotIntensity:
											LobbyOptions.Instance.FirstAIPlayerPlotsToggleSet.AddSelectedItem(match, operand2Value);
											break;
										case TextScenarioChangeType.SetSecondPlayerAIPlotIntensity:
											LobbyOptions.Instance.SecondAIPlayerPlotsToggleSet.AddSelectedItem(match, operand2Value);
											break;
									}
									break;
								}
							case TextScenarioChangeType.RemoveAllFirstPlayerAIPlots:
								LobbyOptions.Instance.FirstAIPlayerPlotsToggleSet.ClearSelection();
								break;
							case TextScenarioChangeType.RemoveAllSecondPlayerAIPlots:
								LobbyOptions.Instance.SecondAIPlayerPlotsToggleSet.ClearSelection();
								break;
							case TextScenarioChangeType.SetFirstAIType:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									// AI type entries match on the first element of their AITypes
									// list, and the same integer then selects the entry through
									// AITypeData.Dictionary.
									List<AITypeData> typesList = LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerAITypeSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].AITypes[0] == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetSecondAIType:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<AITypeData> typesList = LobbyPlayer.Instance.AIPlayerControlSets[1].PlayerAITypeSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if ((int)typesList[i].AITypes[0] == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									LobbyPlayer.Instance.AIPlayerControlSets[1].PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[operand1Value]);
									break;
								}
							case TextScenarioChangeType.SetShowUnexploredPlanets:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									// Only 0 and 1 are accepted, and 1 turns the toggle on.
									if (operand1Value != 0 && operand1Value != 1)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', allowed values are 0 and 1.");
										return OperationExecutionResultType.Error;
									}
									LobbyOptions.Instance.ShowUnexploredPlanetsToggle.SetIsOn(operand1Value == 1);
									break;
								}
							case TextScenarioChangeType.SetFirstAIDifficulty:
							case TextScenarioChangeType.SetSecondAIDifficulty:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									int operand2Value = EvaluateIntOperand(Scenario, this.Operand2Source);
									// Worked example: operands 7 and 5 give FInt.FromParts(7,
									// 500), which is compared for equality with each dropdown
									// item; a failure is reported as 7.5.
									FInt combinedParsedValue = FInt.FromParts(operand1Value, operand2Value * 100);
									bool found = false;
									List<FInt> typesList = LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerAIDifficultySelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if (typesList[i] == combinedParsedValue)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand and second operand together evaluated to '" + operand1Value + "." + operand2Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.SetFirstAIDifficulty:
											LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerAIDifficultySelect.SetSelectedItem(combinedParsedValue);
											break;
										case TextScenarioChangeType.SetSecondAIDifficulty:
											LobbyPlayer.Instance.AIPlayerControlSets[1].PlayerAIDifficultySelect.SetSelectedItem(combinedParsedValue);
											break;
									}
									break;
								}
							case TextScenarioChangeType.SetFirstAIHandicap:
							case TextScenarioChangeType.SetSecondAIHandicap:
								{
									int operand1Value = EvaluateIntOperand(Scenario, this.Operand1Source);
									bool found = false;
									List<int> typesList = LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerHandicapSelect.GetItems();
									for (int i = 0; i < typesList.Count; i++)
										if (typesList[i] == operand1Value)
										{
											found = true;
											break;
										}
									if (!found)
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not an item in that dropdown.");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.SetFirstAIHandicap:
											LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerHandicapSelect.SetSelectedItem(operand1Value);
											break;
										case TextScenarioChangeType.SetSecondAIHandicap:
											LobbyPlayer.Instance.AIPlayerControlSets[1].PlayerHandicapSelect.SetSelectedItem(operand1Value);
											break;
									}
									break;
								}
							case TextScenarioChangeType.SetAccessibilityOf_FirstAIType:
							case TextScenarioChangeType.SetAccessibilityOf_SecondAIType:
							case TextScenarioChangeType.SetAccessibilityOf_FirstAIDifficulty:
							case TextScenarioChangeType.SetAccessibilityOf_SecondAIDifficulty:
							case TextScenarioChangeType.SetAccessibilityOf_FirstAIHandicap:
							case TextScenarioChangeType.SetAccessibilityOf_SecondAIHandicap:
							case TextScenarioChangeType.SetAccessibilityOf_MinorFactions:
							case TextScenarioChangeType.SetAccessibilityOf_AIModifiers:
							case TextScenarioChangeType.SetAccessibilityOf_AutoAIP:
							case TextScenarioChangeType.SetAccessibilityOf_FirstPlayerAIPlots:
							case TextScenarioChangeType.SetAccessibilityOf_SecondPlayerAIPlots:
								{
									string operand1Value = EvaluateStringOperand(Scenario, this.Operand1Source);
									LobbySettingAccessibility accessibility;
									// Keywords match case-insensitively, so normal and NORMAL both
									// select Normal; any other text is logged and returns Error.
									if (operand1Value.Equals("Normal", StringComparison.InvariantCultureIgnoreCase))
										accessibility = LobbySettingAccessibility.Normal;
									else if (operand1Value.Equals("ShowButLock", StringComparison.InvariantCultureIgnoreCase))
										accessibility = LobbySettingAccessibility.ShowButLock;
									else if (operand1Value.Equals("LockAndDoNotShow", StringComparison.InvariantCultureIgnoreCase))
										accessibility = LobbySettingAccessibility.LockAndDoNotShow;
									else
									{
										this.LogError("TextScenarioOperation.Execute(): operation type ChangeLobby with TextScenarioChangeType." + this.ChangeType + ", but first operand evaluated to '" + operand1Value + "', which is not a valid operand for this operation.");
										return OperationExecutionResultType.Error;
									}
									switch (this.ChangeType)
									{
										case TextScenarioChangeType.SetAccessibilityOf_FirstAIType:
											LobbyPlayer.Instance.AIPlayerControlSets[0].Accessibility_AIType = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_SecondAIType:
											LobbyPlayer.Instance.AIPlayerControlSets[1].Accessibility_AIType = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_FirstAIDifficulty:
											LobbyPlayer.Instance.AIPlayerControlSets[0].Accessibility_AIDifficulty = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_SecondAIDifficulty:
											LobbyPlayer.Instance.AIPlayerControlSets[1].Accessibility_AIDifficulty = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_FirstAIHandicap:
											LobbyPlayer.Instance.AIPlayerControlSets[0].Accessibility_AIHandicap = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_SecondAIHandicap:
											LobbyPlayer.Instance.AIPlayerControlSets[1].Accessibility_AIHandicap = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_MinorFactions:
											LobbyOptions.Instance.Accessibility_MinorFactions = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_AIModifiers:
											LobbyOptions.Instance.Accessibility_AIModifiers = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_AutoAIP:
											LobbyOptions.Instance.Accessibility_AutoAIP = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_FirstPlayerAIPlots:
											LobbyOptions.Instance.Accessibility_FirstPlayerAIPlots = accessibility;
											break;
										case TextScenarioChangeType.SetAccessibilityOf_SecondPlayerAIPlots:
											LobbyOptions.Instance.Accessibility_SecondPlayerAIPlots = accessibility;
											break;
									}
									break;
								}
						}
						break;
					}
				// These three return their signal directly; the nearest enclosing Loop, If or
				// named-sequence Execute decides what to do with it.
				case TextScenarioOperationType.GoBackToStartOfLoop:
					return OperationExecutionResultType.GoBackToStartOfLoop;
				case TextScenarioOperationType.TerminateLoop:
					return OperationExecutionResultType.TerminateLoop;
				case TextScenarioOperationType.TerminateScript:
					return OperationExecutionResultType.TerminateScript;
			}
		}
		catch (Exception e)
		{
			// Logs this operation's source text before rethrowing, so the log shows which node
			// failed and, through the enclosing handlers, every ancestor.
			ZenmevelDebugging.ZenmevelDebugLog("DebugOriginalXmlForInformationWithException:\n" + DebugOriginalXml, DebugLogDestination.LobbySetupScriptLog, Verbosity.Silent);
			throw e;
		}
		// Reached by every case that did not return early, including completed lobby changes and
		// loops that stopped on a false condition or ran out their budget.
		return OperationExecutionResultType.Success;
	}

	/// <summary>
	/// Uses C# string == and !=, so the comparison is ordinal and case-sensitive; any other
	/// comparison type throws.
	/// </summary>
	private bool EvaluateStringComparison(TextScenario Scenario, string Operand1Value, string Operand2Value)
	{
		switch (this.StringComparisonType)
		{
			case TextScenarioStringComparisonType.EqualTo:
				return Operand1Value == Operand2Value;
			case TextScenarioStringComparisonType.NotEqualTo:
				return Operand1Value != Operand2Value;
			default:
				throw new Exception("TextScenarioOperation.EvaluateStringComparison(): TextScenarioStringComparisonType." + this.StringComparisonType + " has no case defined!");
		}
	}

	/// <summary>
	/// Operand 1 is the left side, so LessThan with 3 and 5 is true and GreaterThan with the same
	/// values is false.
	/// </summary>
	private bool EvaluateIntComparison(TextScenario Scenario, int Operand1Value, int Operand2Value)
	{
		switch (this.IntComparisonType)
		{
			case TextScenarioIntComparisonType.EqualTo:
				return Operand1Value == Operand2Value;
			case TextScenarioIntComparisonType.NotEqualTo:
				return Operand1Value != Operand2Value;
			case TextScenarioIntComparisonType.LessThan:
				return Operand1Value < Operand2Value;
			case TextScenarioIntComparisonType.LessThanOrEqualTo:
				return Operand1Value <= Operand2Value;
			case TextScenarioIntComparisonType.GreaterThan:
				return Operand1Value > Operand2Value;
			case TextScenarioIntComparisonType.GreaterThanOrEqualTo:
				return Operand1Value >= Operand2Value;
			default:
				throw new Exception("TextScenarioOperation.EvaluateIntComparison(): TextScenarioIntComparisonType." + this.IntComparisonType + " has no case defined!");
		}
	}

	/// <summary>
	/// With None only operand 1 is used; Concatenate joins operand 1 then operand 2, so ab and cd
	/// give abcd.
	/// </summary>
	private string EvaluateStringExpression(TextScenario Scenario, string Operand1Value, string Operand2Value)
	{
		switch (this.ExpressionStringOperatorType)
		{
			case TextScenarioStringOperatorType.None:
				return Operand1Value;
			case TextScenarioStringOperatorType.Concatenate:
				return Operand1Value + Operand2Value;
			default:
				throw new Exception("TextScenarioOperation.EvaluateStringExpression(): TextScenarioStringOperatorType." + this.ExpressionStringOperatorType + " has no case defined!");
		}
	}

	/// <summary>
	/// Evaluates an operand as a string. None gives the empty string, int literals and int
	/// variables are converted with ToString, and string literals and variables are returned as
	/// stored. EmptyString is the only gamestate string input handled. Enum-literal and
	/// gamestate-int sources fall into the default case and throw.
	/// </summary>
	private string EvaluateStringOperand(TextScenario Scenario, TextScenarioOperandSource OperandSource)
	{
		string returnValue;
		switch (OperandSource)
		{
			case TextScenarioOperandSource.None:
				return "";
			case TextScenarioOperandSource.Int1:
			case TextScenarioOperandSource.Int2:
				{
					switch (OperandSource)
					{
						case TextScenarioOperandSource.Int1:
							returnValue = this.Int1.ToString();
							break;
						default:
							returnValue = this.Int2.ToString();
							break;
					}
					break;
				}
			case TextScenarioOperandSource.IntVariable1:
			case TextScenarioOperandSource.IntVariable2:
				{
					string variableUniqueName;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.IntVariable1:
							variableUniqueName = this.IntVariable1Name;
							break;
						default:
							variableUniqueName = this.IntVariable2Name;
							break;
					}
					// A variable read before it is declared throws; lookup is by exact unique
					// name.
					TextScenarioIntVariable variable = Scenario.GetIntVariableByUniqueName(variableUniqueName);
					if (variable == null)
						throw new Exception("TextScenarioOperation.Execute(): OperandSource of IntVariable1 or IntVariable2 used, but designated variable name '" + variableUniqueName + "' has not yet been declared.");
					returnValue = variable.IntValue.ToString();
					break;
				}
			case TextScenarioOperandSource.String1:
			case TextScenarioOperandSource.String2:
				{
					switch (OperandSource)
					{
						case TextScenarioOperandSource.String1:
							returnValue = this.String1;
							break;
						default:
							returnValue = this.String2;
							break;
					}
					break;
				}
			case TextScenarioOperandSource.StringVariable1:
			case TextScenarioOperandSource.StringVariable2:
				{
					string variableUniqueName;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.StringVariable1:
							variableUniqueName = this.StringVariable1Name;
							break;
						default:
							variableUniqueName = this.StringVariable2Name;
							break;
					}
					TextScenarioStringVariable variable = Scenario.GetStringVariableByUniqueName(variableUniqueName);
					if (variable == null)
						throw new Exception("TextScenarioOperation.Execute(): OperandSource of StringVariable1 or StringVariable2 used, but designated variable name '" + variableUniqueName + "' has not yet been declared.");
					returnValue = variable.StringValue;
					break;
				}
			case TextScenarioOperandSource.GamestateString1:
			case TextScenarioOperandSource.GamestateString2:
				{
					TextScenarioStringGamestateInputType relevantGamestateInput;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.GamestateString1:
							relevantGamestateInput = this.FirstStringGametateInputType;
							break;
						default:
							relevantGamestateInput = this.SecondStringGametateInputType;
							break;
					}
					switch (relevantGamestateInput)
					{
						case TextScenarioStringGamestateInputType.None:
							throw new Exception("TextScenarioOperation.Execute(): OperandSource of GamestateString1Type or GamestateString2Type used, but was TextScenarioStringGamestateInputType.None; this must be specified.");
						case TextScenarioStringGamestateInputType.EmptyString:
							returnValue = "";
							break;
						default:
							throw new Exception("TextScenarioOperation.Execute(): OperandSource of GamestateString1Type or GamestateString2Type used, but was TextScenarioStringGamestateInputType." + relevantGamestateInput + " which had no case defined.");
					}
					break;
				}
			default:
				throw new Exception("TextScenarioOperation.Execute(): evaluating int expression found invalid OperandSource: " + OperandSource);
		}
		return returnValue;
	}

	/// <summary>
	/// With None only operand 1 is used; otherwise operand 2 is added to or subtracted from operand
	/// 1, so Subtract with 10 and 3 gives 7.
	/// </summary>
	private int EvaluateIntExpression(TextScenario Scenario, int Operand1Value, int Operand2Value)
	{
		switch (this.ExpressionIntOperatorType)
		{
			case TextScenarioIntOperatorType.None:
				return Operand1Value;
			case TextScenarioIntOperatorType.Add:
				return Operand1Value + Operand2Value;
			case TextScenarioIntOperatorType.Subtract:
				return Operand1Value - Operand2Value;
			default:
				throw new Exception("TextScenarioOperation.EvaluateIntExpression(): TextScenarioIntOperatorType." + this.ExpressionIntOperatorType + " has no case defined!");
		}
	}

	/// <summary>
	/// Evaluates an operand as an int. None gives 0, literals and variables give their stored or
	/// current value, and gamestate inputs give a random number or a current lobby intensity.
	/// Enum-literal sources turn a member name in String1 into that enum's integer value, and
	/// string sources throw.
	/// </summary>
	private int EvaluateIntOperand(TextScenario Scenario, TextScenarioOperandSource OperandSource)
	{
		int returnValue;
		switch (OperandSource)
		{
			case TextScenarioOperandSource.None:
				return 0;
			case TextScenarioOperandSource.Int1:
			case TextScenarioOperandSource.Int2:
				{
					switch (OperandSource)
					{
						case TextScenarioOperandSource.Int1:
							returnValue = this.Int1;
							break;
						default:
							returnValue = this.Int2;
							break;
					}
					break;
				}
			case TextScenarioOperandSource.IntVariable1:
			case TextScenarioOperandSource.IntVariable2:
				{
					string variableUniqueName;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.IntVariable1:
							variableUniqueName = this.IntVariable1Name;
							break;
						default:
							variableUniqueName = this.IntVariable2Name;
							break;
					}
					TextScenarioIntVariable variable = Scenario.GetIntVariableByUniqueName(variableUniqueName);
					if (variable == null)
						throw new Exception("TextScenarioOperation.Execute(): OperandSource of IntVariable1 or IntVariable2 used, but designated variable name '" + variableUniqueName + "' has not yet been declared.");
					returnValue = variable.IntValue;
					break;
				}
			case TextScenarioOperandSource.GamestateInt1:
			case TextScenarioOperandSource.GamestateInt2:
				{
					TextScenarioIntGamestateInputType relevantGamestateInput;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.GamestateInt1:
							relevantGamestateInput = this.FirstIntGametateInputType;
							break;
						default:
							relevantGamestateInput = this.SecondIntGametateInputType;
							break;
					}
					switch (relevantGamestateInput)
					{
						case TextScenarioIntGamestateInputType.None:
							throw new Exception("TextScenarioOperation.Execute(): OperandSource of GamestateInt1Type or GamestateInt2Type used, but was TextScenarioIntGamestateInputType.None; this must be specified.");
						case TextScenarioIntGamestateInputType.RandomInt:
							// The bounds are always this operation's Int1 and Int2, whichever
							// operand slot selected RandomInt.
							returnValue = Configuration.NonSimRandom.NextWithInclusiveUpperBound(this.Int1, this.Int2);
							break;
						case TextScenarioIntGamestateInputType.CurrentMinorFactionIntensity:
							{
								// String1 must be a member name of the enum, or Enum.Parse throws.
								// The current value is then read from the toggle set through the
								// data Dictionary, indexed by that member's integer.
								AIMinorFaction minorFactionType = (AIMinorFaction)Enum.Parse(typeof(AIMinorFaction), this.String1);
								returnValue = LobbyOptions.Instance.MinorFactionToggleSet.GetCurrentValueOf(AIMinorFactionData.Dictionary[(int)minorFactionType]);
								break;
							}
						case TextScenarioIntGamestateInputType.CurrentFirstPlayerAIPlotIntensity:
							{
								AIPlot plotType = (AIPlot)Enum.Parse(typeof(AIPlot), this.String1);
								returnValue = LobbyOptions.Instance.FirstAIPlayerPlotsToggleSet.GetCurrentValueOf(AIPlotData.Dictionary[(int)plotType]);
								break;
							}
						case TextScenarioIntGamestateInputType.CurrentSecondPlayerAIPlotIntensity:
							{
								AIPlot plotType = (AIPlot)Enum.Parse(typeof(AIPlot), this.String1);
								returnValue = LobbyOptions.Instance.SecondAIPlayerPlotsToggleSet.GetCurrentValueOf(AIPlotData.Dictionary[(int)plotType]);
								break;
							}
						default:
							throw new Exception("TextScenarioOperation.Execute(): OperandSource of GamestateInt1Type or GamestateInt2Type used, but was TextScenarioIntGamestateInputType." + relevantGamestateInput + " which had no case defined.");
					}
					break;
				}
			case TextScenarioOperandSource.MapStyleLiteral:
			case TextScenarioOperandSource.CampaignTypeLiteral:
			case TextScenarioOperandSource.ShipDifficultyLiteral:
			case TextScenarioOperandSource.OptionalShipCategoryLiteral:
			case TextScenarioOperandSource.CombatStyleLiteral:
			case TextScenarioOperandSource.UnitCapScaleTypeLiteral:
			case TextScenarioOperandSource.FogOfWarTypeLiteral:
			case TextScenarioOperandSource.MinorFactionLiteral:
			case TextScenarioOperandSource.AIModifierLiteral:
			case TextScenarioOperandSource.AIPlotLiteral:
			case TextScenarioOperandSource.AITypeLiteral:
				{
					Type enumType;
					switch (OperandSource)
					{
						case TextScenarioOperandSource.MapStyleLiteral:
							enumType = typeof(MapStyle);
							break;
						case TextScenarioOperandSource.CampaignTypeLiteral:
							enumType = typeof(CampaignType);
							break;
						case TextScenarioOperandSource.ShipDifficultyLiteral:
							enumType = typeof(ShipDifficulty);
							break;
						case TextScenarioOperandSource.OptionalShipCategoryLiteral:
							enumType = typeof(OptionalShipCategory);
							break;
						case TextScenarioOperandSource.CombatStyleLiteral:
							enumType = typeof(CombatStyle);
							break;
						case TextScenarioOperandSource.UnitCapScaleTypeLiteral:
							enumType = typeof(UnitCapScaleType);
							break;
						case TextScenarioOperandSource.FogOfWarTypeLiteral:
							enumType = typeof(FogOfWarType);
							break;
						case TextScenarioOperandSource.MinorFactionLiteral:
							enumType = typeof(AIMinorFaction);
							break;
						case TextScenarioOperandSource.AIModifierLiteral:
							enumType = typeof(AIModifier);
							break;
						case TextScenarioOperandSource.AIPlotLiteral:
							enumType = typeof(AIPlot);
							break;
						case TextScenarioOperandSource.AITypeLiteral:
							enumType = typeof(AIType);
							break;
						default:
							throw new Exception("Script Compiler Error, no case to define enumType for " + OperandSource);
					}
					// String1 may list several comma-separated member names. Every one is
					// validated before any is chosen, so one bad name fails the operation even
					// when it would not have been picked. One entry is then chosen by index from
					// NonSimRandom.Next(0, count).
					string[] valueStrings = this.String1.Split(',');
					for (int i = 0; i < valueStrings.Length; i++)
					{
						try
						{
							Enum.Parse(enumType, valueStrings[i]);
						}
						catch
						{
							throw new Exception("String1 given for " + OperandSource + " operand contained " + valueStrings[i] + " which is not a valid value of that enum");
						}
					}
					string selectedValue = valueStrings[Configuration.NonSimRandom.Next(0, valueStrings.Length)];
					int parsedValue = (int)Enum.Parse(enumType, selectedValue);
					returnValue = parsedValue;
					break;
				}
			default:
				throw new Exception("TextScenarioOperation.Execute(): evaluating int expression found invalid OperandSource: " + OperandSource);
		}
		return returnValue;
	}

	/// <summary>
	/// Appends an indented outline for debugging: tabs for the level, the type name, the stored
	/// source text, then each IfTrue child one tab deeper. IfFalse and ContainedOperations are not
	/// walked, so only true branches appear in the outline.
	/// </summary>
	public void WriteDebugDescriptionToBuffer(ZenmevelCharacterBuffer Buffer, int IndentLevel)
	{
		for (int i = 0; i < IndentLevel; i++)
			Buffer.Add('\t');
		Buffer.Add(TypeData.Type.ToString());
		if (IfTrue != null && IfTrue.Count > 0)
		{
			Buffer.Add('\n');
			Buffer.Add(this.DebugOriginalXml);
			Buffer.Add('\n');
			for (int i = 0; i < IfTrue.Count; i++)
			{
				IfTrue[i].WriteDebugDescriptionToBuffer(Buffer, IndentLevel + 1);
			}
		}
		else
			Buffer.Add(this.DebugOriginalXml).Add('\n');
	}


	/// <summary>
	/// Result of Execute. Everything except Success and Error is a control signal that enclosing
	/// operations either handle or pass up.
	/// </summary>
	public enum OperationExecutionResultType
	{
		Success, Error, TerminateLoop, TerminateScript, GoBackToStartOfLoop
	}

	/// <summary>
	/// Category returned by GetCategoryOfParameter for each raw parameter symbol of the text
	/// grammar.
	/// </summary>
	public enum ParameterCategory
	{
		IntLiteral, StringLiteral, Variable
	}
}
