namespace FlyCapture2Managed
{
}
