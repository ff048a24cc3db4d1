using UnityEngine;

namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            this.LabelAndTextField("Product: ", ref this.payProduct);

            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }
            GUILayout.Space(10);
        }

        /// <summary>
        /// Always buys a quantity of one of whatever product string was typed, even an empty one;
        /// the result goes to the inherited HandleResult.
        /// </summary>
        private void CallFBPay()
        {
            FB.Canvas.Pay(
                product: this.payProduct,
                quantity: 1,
                callback: this.HandleResult);
        }
    }
}
