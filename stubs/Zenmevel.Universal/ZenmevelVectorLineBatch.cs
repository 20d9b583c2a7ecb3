// Stands in for the maker's batch of vector lines handed to the renderer in one draw. The renderer is
// not rebuilt and the game only passes batches along, so a batch carries nothing.
public class ZenmevelVectorLineBatch
{
}
