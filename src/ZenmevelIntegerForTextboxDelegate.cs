/// <summary>
/// Works out an int for the textbox it is given.
/// </summary>
public delegate int ZenmevelIntegerForTextboxDelegate( ZenmevelTextbox Textbox );
