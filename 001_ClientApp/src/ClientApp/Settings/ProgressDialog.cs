namespace ClientApp.Settings
{
    // SHAPE: replaced by issue 8.
    public class ProgressDialog
    {
        public void ShowProgress() { }
        public void SetProgressLable(string text) { }
        public void StopProgress() { }
    }
}
