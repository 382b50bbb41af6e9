namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    /// <summary>
    /// Values start at 100 and are spelled out, so they must stay fixed if members are added.
    /// </summary>
    public enum CustomActionId : int
    {
        /// <summary>
        /// Custom action which indicates that the function transfers the data into the server.
        /// </summary>
        Apply = 100,
        /// <summary>
        /// Custom action which indicates that the function revert the data on the screen back to the state of the server.
        /// </summary>
        Revert = 101,
    }
}
