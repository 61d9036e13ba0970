// Stand-in for the PlayHaven SDK's purchase record and resolution, sent with purchase tracking requests.
namespace PlayHaven {
	public class Purchase {
		public string productIdentifier;
	}

	public enum PurchaseResolution { PurchaseResolutionFilled }
}
