// Stands in for NValidate's result codes (NV): NVE_OK is the code of success.
namespace NValidate
{
    public enum NV
    {
        NVE_OK = 0
    }
}
