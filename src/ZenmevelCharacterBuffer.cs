/*
 * Builds text in a growable char array, appending ints as digits without calling int.ToString.
 * Each Add writes at indexOfNextCharacter and returns the buffer, so calls can be chained. When an
 * append would reach the end of the array, the capacity is multiplied by a power of two and the
 * contents are copied over. Clear only resets the length, so the array is reused. ToString and
 * GetInternalBuffer expose just the first GetLength characters as content.
 */
using System;

public class ZenmevelCharacterBuffer
{
    private char[] buffer;
    /// <summary>
    /// Both the count of characters written and the position of the next write.
    /// </summary>
    private int indexOfNextCharacter;
    /// <summary>
    /// Space reserved for one int, more than the 11 characters of the longest int text.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
    /// <summary>
    /// Scratch array, reused by every int Add, that holds the digits in reverse order.
    /// </summary>
    private char[] temporaryIntReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];

    public ZenmevelCharacterBuffer()
    {
        buffer = new char[512];
        indexOfNextCharacter = 0;
    }

    public ZenmevelCharacterBuffer Add( int Item )
    {
        // The >= test makes the array grow before it would become exactly full.
        if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT >= buffer.Length )
            ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_32_BIT_INT );
        // Zero needs its own case because the digit loop below writes nothing for 0.
        if ( Item == 0 )
            buffer[indexOfNextCharacter++] = '0';
        else
        {
            if ( Item < 0 )
            {
                buffer[indexOfNextCharacter++] = '-';
                Item = -Item;
            }
            int indexInTemporaryReadingArray = 0;
            // Digits come out least significant first. Example: 305 gives '5', '0', '3' in the
            // scratch array, which are then copied back in reverse as "305".
            while ( Item > 0 )
            {
                char character;
                switch ( Item % 10 )
                {
                    case 0:
                        character = '0';
                        break;
                    case 1:
                        character = '1';
                        break;
                    case 2:
                        character = '2';
                        break;
                    case 3:
                        character = '3';
                        break;
                    case 4:
                        character = '4';
                        break;
                    case 5:
                        character = '5';
                        break;
                    case 6:
                        character = '6';
                        break;
                    case 7:
                        character = '7';
                        break;
                    case 8:
                        character = '8';
                        break;
                    case 9:
                        character = '9';
                        break;
                    default:
                        character = '0';
                        break;
                }
                temporaryIntReadingArray[indexInTemporaryReadingArray++] = character;
                Item /= 10;
            }
            for ( int j = indexInTemporaryReadingArray - 1; j >= 0; j-- )
            {
                buffer[indexOfNextCharacter++] = temporaryIntReadingArray[j];
            }
        }
        return this;
    }

    public ZenmevelCharacterBuffer Add( string Item )
    {
        int length = Item.Length;
        if ( indexOfNextCharacter + length >= buffer.Length )
            ResizeForAdditionalLength( length );
        for ( int i = 0; i < length; i++ )
        {
            buffer[indexOfNextCharacter++] = Item[i];
        }
        return this;
    }

    public ZenmevelCharacterBuffer Add( char Item )
    {
        if ( indexOfNextCharacter + 1 >= buffer.Length )
            ResizeForAdditionalLength( 1 );
        buffer[indexOfNextCharacter++] = Item;
        return this;
    }

    /// <summary>
    /// Writes lowercase "true" or "false", unlike bool.ToString, which gives "True" or "False".
    /// </summary>
    public ZenmevelCharacterBuffer Add( bool Item )
    {
        if ( Item )
            return Add( "true" );
        else
            return Add( "false" );
    }

    /// <summary>
    /// Copies only the other buffer's first GetLength characters, not its whole array.
    /// </summary>
    public ZenmevelCharacterBuffer Add( ZenmevelCharacterBuffer OtherBuffer )
    {
        int length = OtherBuffer.GetLength();
        if ( indexOfNextCharacter + length >= buffer.Length )
            ResizeForAdditionalLength( length );
        for ( int i = 0; i < length; i++ )
        {
            buffer[indexOfNextCharacter++] = OtherBuffer.buffer[i];
        }
        return this;

    }

    /// <summary>
    /// Existing characters are moved right by the prepended length, starting from the end so none
    /// are overwritten. The new text is then copied into the front. Example: "bc" with "a"
    /// prepended becomes "abc".
    /// </summary>
    public void Prepend( string Item ) {
        int length = Item.Length;
        if ( indexOfNextCharacter + length >= buffer.Length )
            ResizeForAdditionalLength( length );
        for ( int i = indexOfNextCharacter - 1; i >= 0; i-- ) {
            buffer[i + length] = buffer[i];
        }
        indexOfNextCharacter += length;
        for ( int i = 0; i < length; i++ ) {
            buffer[i] = Item[i];
        }
    }

    /// <summary>
    /// Finds the smallest left shift whose capacity exceeds the length needed. Example: capacity
    /// 512, 500 used and 16 more needed gives 516 &lt; 1024, so the capacity becomes 1024.
    /// </summary>
    private void ResizeForAdditionalLength( int NeedsToAccomodateThisMuchMore )
    {
        int doubler = 1;
        while ( indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= ( buffer.Length << doubler ) )
            doubler++;
        ResizeTo( buffer.Length << doubler );
    }

    /// <summary>
    /// The whole old array is copied, including any characters past the current length.
    /// </summary>
    private void ResizeTo( int NewSize )
    {
        char[] newBuffer = new char[NewSize];
        for ( int i = 0; i < buffer.Length; i++ )
            newBuffer[i] = buffer[i];
        buffer = newBuffer;
    }

    public override string ToString ()
    {
 	     return new String( buffer, 0, indexOfNextCharacter );
    }

    /// <summary>
    /// Keeps the array and its old characters. Only the write position returns to zero.
    /// </summary>
    public void Clear()
    {
        indexOfNextCharacter = 0;
    }

    public bool GetIsEmpty()
    {
        return indexOfNextCharacter == 0;
    }

    public int GetLength()
    {
        return indexOfNextCharacter;
    }

    /// <summary>
    /// The live array, valid only up to GetLength. After a later resize, a reference obtained
    /// earlier no longer points at the buffer in use.
    /// </summary>
    public char[] GetInternalBuffer()
    {
        return buffer;
    }
}
