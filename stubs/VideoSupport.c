/* Stand-in for VideoSupport.dll, which makes Windows re-read the display driver's hardware
   acceleration level from the registry. There is no such driver here: it does nothing. */
int refreshHardwareAcceleration(void)
{
    return 0;
}
