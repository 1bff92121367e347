namespace PriraTor.DomainControls.RepositoryEditors
{
    /// <summary>
    /// Captions of the transfer-in and transfer-out combo items.
    /// </summary>
    internal static class ComboImages
    {
        public static string TransferIn_Buy => "Buy";

        public static string TransferIn_Sell => "Sell";

        public static string TransferOut_Expiration => "Expiration";

        public static string TransferOut_Assigment => "Assignment";

        public static string TransferOut_ExerciseAs => "Exercise";
    }
}
