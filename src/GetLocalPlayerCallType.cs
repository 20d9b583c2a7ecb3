/// <summary>
/// Chooses between the player this process is logged in as and the player whose UI it is showing.
/// </summary>
public enum GetLocalPlayerCallType
{
    WhichPlayerIsThisProcessLoggedInAs,
    WhichPlayerIsThisProcessShowingTheUIFor
}
