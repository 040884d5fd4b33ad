namespace WeldeRex.Teacher
{
    public partial class AddStudentPage
    {
        // The hardware back closes the popup the way its close button does, so the class page learns of added students.
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as AddStudentPageViewModel)?.ClosedCommand.Execute(null);
            // Returning true stops the default back navigation, so only the close command decides
            // how the popup goes away.
            return true;
        }
    }
}
