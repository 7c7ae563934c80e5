namespace QuariDor.Domain.StatusBar
{
    public static class StatusBarMessages
    {
        /// <summary>
        /// A null count concatenates as nothing, giving "Applied QuariDor to  columns".
        /// </summary>
        public static string AppliedJudgementTo(int? columns) => "Applied QuariDor to " + columns + " columns";

        public static string FinishedHidingRows(int rowsHidden) => string.Format("{0} rows were hidden", rowsHidden);

        public static string FinishedShowingAllRows => "Quaridor showing all rows";

        public static string FinishedRemovingAllQuariDorFromCurrentWorksheet => "All Quaridor removed from current worksheet";

        /// <summary>
        /// This and the display time are mutable static fields, not constants, so any caller can
        /// change them for the whole process.
        /// </summary>
        public static string FinishedRefreshingQuariDor = "Bands applied";

        // Default message display time, in milliseconds.
        // 2000 ms = 2 seconds.
        public static int DEFAULT_RELEASE_MSG_AFTER_MS = 2000;
    }
}
