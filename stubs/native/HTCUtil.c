/* Stand-in for the device's backlight library (HTCUtil.dll): a backlight with levels 1 to 10,
 * keeping the levels set for battery and for mains power. */
static int battery = 5, power = 8;

int HTCUtilGetBacklightMinBrightness(int *v) { *v = 1; return 0; }
int HTCUtilGetBacklightMaxBrightness(int *v) { *v = 10; return 0; }
int HTCUtilGetOnBatteryBrightnessLevel(int *v) { *v = battery; return 0; }
int HTCUtilGetOnPowerBrightnessLevel(int *v) { *v = power; return 0; }
int HTCUtilSetOnBatteryBrightnessLevel(int *v) { battery = *v; return 0; }
int HTCUtilSetOnPowerBrightnessLevel(int *v) { power = *v; return 0; }
