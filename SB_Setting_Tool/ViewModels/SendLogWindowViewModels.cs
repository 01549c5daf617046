namespace SB_Setting_Tool.ViewModels
{
    /// <summary>
    /// DataContext of the error-log window; its content view has its own view model.
    /// </summary>
    class SendLogConfirmationWindowViewModel
    {
    }

    /// <summary>
    /// DataContext of the error-log result window; its content view has its own view model.
    /// </summary>
    class SendLogResultWindowViewModel
    {
    }
}
