namespace EvtaBex
{
    // Automation ids of the guide detail views (the values the sibling guide pages spell out).
    internal static class GuideAT
    {
        public const string DETAIL_VIEW_1_TITLE_LABEL = "ATLabel_DetailView1Title";
        public const string DETAIL_VIEW_1_DETAIL_LABEL = "ATLabel_DetailView1Detail";
        public const string DETAIL_CONTROL_1 = "ATControl_Detail1";
        public const string DETAIL_LABEL_1 = "ATLabel_DetailLabel1";
        public const string DETAIL_LABEL_2 = "ATLabel_DetailLabel2";
    }
}
