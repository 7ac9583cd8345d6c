public class OptionPopup : BasePopup<OptionPopup>
{
    public void OnBtnGoogle()
    {
        UserData.Current.Login(0);
    }

    public void OnBtnFacebook()
    {
        UserData.Current.Login(1);
    }

    public void OnBtnLogout()
    {
        // Closed first: the open-popup list is static and would outlive the scene.
        Close();
        UserData.Current.Logout();
    }
}
