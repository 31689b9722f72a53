// Stand-in for the store/billing service: owns nothing, so every product answers unpaid.
namespace Device
{
    public static class Billing
    {
        public static bool Owns(string productId)
        {
            return false;
        }
    }
}
