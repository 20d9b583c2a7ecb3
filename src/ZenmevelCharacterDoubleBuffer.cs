/// <summary>
/// Accumulates text in a growable char array so a string can be built from strings, chars, ints and
/// other buffers and then read out once per update. Each Add overload and Prepend checks for room
/// first and calls ResizeForAdditionalLength, which doubles the array as many times as needed
/// before ResizeTo copies the old contents across. Integers are written digit by digit through a
/// scratch array, plain, with thousands commas, or as a count of seconds shown as
/// hours:minutes:seconds. GetStringAndResetForNextUpdate returns the text and rewinds the write
/// position, handing back the previous string instance when the text is unchanged, so callers fill
/// the buffer and then read it once in each update.
/// </summary>
public class ZenmevelCharacterDoubleBuffer {    
    private char[] buffer; 
    /// <summary>
    /// Number of valid characters and the slot the next write goes to; anything at or past it is
    /// leftover data that every reader ignores.
    /// </summary>
    private int indexOfNextCharacter; 
    private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
    private const int MAX_CHARACTER_LENGTH_OF_TIME_IN_SECONDS = 16;
    private string lastToStringResult = "";
    /// <summary>
    /// Holds one integer's characters in reverse order; 16 slots fit the ten digits of a 32-bit int
    /// plus up to three commas.
    /// </summary>
    private readonly char[] temporaryIntReadingArray = new char[ZenmevelCharacterDoubleBuffer.MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
    
    public ZenmevelCharacterDoubleBuffer() {
        buffer = new char[32];
        indexOfNextCharacter = 0;
    }
    public ZenmevelCharacterDoubleBuffer Add(int Item) {
        return this.Add(Item, ZenmevelCharacterBufferIntSpecialFormat.None);
    }
    public ZenmevelCharacterDoubleBuffer Add(string Item) {
        int length = Item.Length;
        // The check uses >=, so after any needed growth at least one slot stays free past the new
        // text.
        if (indexOfNextCharacter + length >= buffer.Length)
            ResizeForAdditionalLength(length);

        for (int i = 0; i < length; i++) {
            buffer[indexOfNextCharacter++] = Item[i];
        }
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add(int Item, ZenmevelCharacterBufferIntSpecialFormat Format) {
        switch (Format) {
            case ZenmevelCharacterBufferIntSpecialFormat.None:
            case ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas:
                bool willBeInsertingCommasForThousands = Format == ZenmevelCharacterBufferIntSpecialFormat.ThousandsCommas; 
                // Reserves the worst case up front so the sign and the digit loop can write
                // without checking capacity again; commas need three more slots.
                int neededBuffer = ZenmevelCharacterDoubleBuffer.MAX_CHARACTER_LENGTH_OF_32_BIT_INT
                                 + (willBeInsertingCommasForThousands ? 3 : 0);
                if (indexOfNextCharacter + neededBuffer >= buffer.Length)
                    ResizeForAdditionalLength(neededBuffer);


                if (Item == 0) {
                    buffer[indexOfNextCharacter++] = '0';
                } else {
                    if (Item < 0) {
                        buffer[indexOfNextCharacter++] = '-';
                        Item = -Item;
                    }

                    int myLocalChars = 0;
                    int digitCount = 0;
                    while (Item > 0) {
                        char currentChar;
                        switch (Item % 10) {
                            case 0: currentChar = '0'; break;
                            case 1: currentChar = '1'; break;
                            case 2: currentChar = '2'; break;
                            case 3: currentChar = '3'; break;
                            case 4: currentChar = '4'; break;
                            case 5: currentChar = '5'; break;
                            case 6: currentChar = '6'; break;
                            case 7: currentChar = '7'; break;
                            case 8: currentChar = '8'; break;
                            case 9: currentChar = '9'; break;
                            default: currentChar = '0'; break;
                        }
                        
                        //this adds commas for thousands grouping
                        if (willBeInsertingCommasForThousands) {
                            // digitCount is the number of digits already taken, so a comma goes in
                            // before the 4th, 7th and 10th digit from the right; for 1234567 the
                            // scratch holds 765,432,1 and the reverse loop below writes 1,234,567.
                            switch (digitCount) {
                                case 3: case 6: case 9:
                                    this.temporaryIntReadingArray[myLocalChars++] = ',';
                                    break;
                            }
                        }
                        
                        this.temporaryIntReadingArray[myLocalChars++] = currentChar;
                        digitCount++;
                        Item /= 10;
                    }
                    
                    //the digits were gathered in reverse, so write them out backwards
                    for (int i = myLocalChars - 1; i >= 0; i--) {
                        buffer[indexOfNextCharacter++] = temporaryIntReadingArray[i];
                    }
                }
                break;
            case ZenmevelCharacterBufferIntSpecialFormat.Timespan_HH_MM_SS:
                //this format is basically just to turn seconds into hours:minutes:seconds 
                if (indexOfNextCharacter + ZenmevelCharacterDoubleBuffer.MAX_CHARACTER_LENGTH_OF_TIME_IN_SECONDS >= buffer.Length)
                    ResizeForAdditionalLength(ZenmevelCharacterDoubleBuffer.MAX_CHARACTER_LENGTH_OF_TIME_IN_SECONDS);
                
                // For 3725: Seconds is 5, Item becomes 62, Minutes is 2 and Hours is 1, giving
                // 1:02:05; with zero hours only the minutes and seconds are written, as in 02:05.
                int Seconds = Item % 60;
                Item /= 60;
                int Minutes = Item % 60;
                Item /= 60;
                int Hours = Item;

                if (Hours > 0) {
                    Add(Hours);
                    buffer[indexOfNextCharacter++] = ':';
                }

                // Pads minutes and seconds to two digits, since the nested Add writes no leading
                // zero.
                if (Minutes < 10)
                    buffer[indexOfNextCharacter++] = '0';
                Add(Minutes, ZenmevelCharacterBufferIntSpecialFormat.None);
                buffer[indexOfNextCharacter++] = ':';

                if (Seconds < 10)
                    buffer[indexOfNextCharacter++] = '0';
                Add(Seconds, ZenmevelCharacterBufferIntSpecialFormat.None);

                break;
        }
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add(char Item) {
        if (indexOfNextCharacter + 1 >= buffer.Length)
            ResizeForAdditionalLength(1);
        buffer[indexOfNextCharacter++] = Item;
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add(ZenmevelCharacterDoubleBuffer OtherBuffer) {
        // Copies only the other buffer's used length, not its whole array.
        int length = OtherBuffer.GetLength();
        if (indexOfNextCharacter + length >= buffer.Length)
            ResizeForAdditionalLength(length);

        for (int i = 0; i < length; i++) {
            buffer[indexOfNextCharacter++] = OtherBuffer.buffer[i];
        }
        return this;
    }
    /// <summary>
    /// Slower than append, but keeps addition of buffered prefixes, before an existing string, fast in general.
    /// NOT thread safe, so don't use while worker threads are running!
    /// </summary>
    public void Prepend(string Item) {
        int length = Item.Length;
        if (indexOfNextCharacter + length >= buffer.Length)
            ResizeForAdditionalLength(length);

        // Walks from the end backwards so each character is moved before its old slot is
        // overwritten; prepending "a" to "bc" shifts bc right by one and then writes a in front.
        for (int i = indexOfNextCharacter - 1; i >= 0; i--) {
            buffer[i + length] = buffer[i];
        }
        indexOfNextCharacter += length;
        for (int i = 0; i < length; i++) {
            buffer[i] = Item[i];
        }
    }

    #region Private Methods
    private void ResizeForAdditionalLength(int NeedsToAccomodateThisMuchMore) {
        // Finds the smallest number of doublings that fits; with 32 slots, 30 used and 40 more
        // needed, 70 >= 64 so power reaches 2 and the array grows to 128.
        int power = 1;
        while (indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= (buffer.Length << power))
            power++;
        
        ResizeTo(buffer.Length << power);
    }
    private void ResizeTo(int NewSize) {
        char[] newBuffer = new char[NewSize];
        // Copies the whole old array, including stale characters past the write position, which
        // stay ignored.
        for (int i = 0; i < this.buffer.Length; i++)
            newBuffer[i] = this.buffer[i];
        this.buffer = newBuffer;
    }
    #endregion


    #region Public Methods
    public string GetStringAndResetForNextUpdate() {
        // Only equal lengths can mean equal text, so the character check runs just then; a full
        // match returns the cached string with no new allocation.
        if (indexOfNextCharacter == lastToStringResult.Length) {
            //this sets us up for a backup that can only yield a performance boost if everything is equal
            for (int i = 0; i < indexOfNextCharacter; i++) { 
                if (buffer[i] != lastToStringResult[i]) { //if there ends up being a mismatch, we just fall through to the slower one
                    lastToStringResult = new string(buffer, 0, indexOfNextCharacter);
                    // Every path rewinds to zero, so the next update starts from empty text.
                    this.indexOfNextCharacter = 0;
                    return lastToStringResult;
                }
            }
            //got through it all and it matched! We can use hte last one, with no comparing of a giant string!
            this.indexOfNextCharacter = 0;
            return lastToStringResult;
        } else {
            lastToStringResult = new string(buffer, 0, indexOfNextCharacter);
            this.indexOfNextCharacter = 0;
            return lastToStringResult;
        }
    }
    public void Clear() {
        this.indexOfNextCharacter = 0; //that's all we need to do to essentially wipe out the text already written
    }
    public bool GetIsEmpty() {
        return indexOfNextCharacter == 0;
    }

    public int GetLength() {
        return this.indexOfNextCharacter;
    }
    /// <summary>
    /// Returns the live array rather than a copy; only the first GetLength() characters are valid,
    /// and growth replaces the array, so a held reference can go stale.
    /// </summary>
    public char[] GetInternalBuffer() {
        return this.buffer;
    }
    #endregion
}
