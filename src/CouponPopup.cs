/*
 * Lets the user redeem a coupon code with the server and credits any gems and rolls it returns.
 * The code is trimmed, upper-cased and length-checked before sending. The submit button is
 * disabled for the request and re-enabled in the reply callback. Closing the popup resumes
 * automatic rolling.
 */
using UnityEngine;
using UnityEngine.UI;

public class CouponPopup : BasePopup<CouponPopup>
{
    public InputField txtCoupon;
    public Button btnSubmit;

    public override void Show()
    {
        base.Show();
        btnSubmit.interactable = true;
    }

    public void OnBtnSubmit() 
    {
        string code = txtCoupon.text.Trim().ToUpper();

        // Empty input is ignored without any message.
        if(code.Length == 0)
            return;

        if(code.Length < 8 || code.Length > 9)
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
            return;
        }

        btnSubmit.interactable = false;
        // An 8-character code gets a hyphen after its fourth character, so ABCD1234 becomes
        // ABCD-1234; a 9-character code is sent unchanged.
        UserController.CouponCheck(new pCoupon() { Code = code.Length == 8 ? code.Insert(4, "-") : code }, (res) =>
        {
            pCoupon result = res as pCoupon;
            if(result.Result)
            {
                // The message depends on which rewards are positive, but both values are added to
                // the balances either way.
                if(result.Gem > 0 && result.Roll > 0)
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls_gems", result.Roll, result.Gem));
                }
                else if(result.Gem > 0)
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_gems", result.Gem));
                }
                else if(result.Roll > 0)
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Format("get_rolls", result.Roll));
                }

                UserData.Current.Gem += result.Gem;
                UserData.Current.Rolls += result.Roll;
                // The input is cleared only on success, so a rejected code stays in the field for
                // editing.
                txtCoupon.text = string.Empty;
            }
            else
                MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
            btnSubmit.interactable = true;
        });
    }

    protected override void Close()
    {
        base.Close();
        GamePanel.Instance.AutoRoll();
    }
}
