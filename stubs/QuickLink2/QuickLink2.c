/*
 * Stand-in for QuickLink2.dll, the EyeTech TM5 eye tracker's library (a device's SDK, not in the
 * repository and not obtainable here). Built with gcc into libQuickLink2.so, which Mono loads for
 * DllImport("QuickLink2.dll"). It holds the calls TM5Client makes: one device that can be
 * enumerated, started and stopped, and frames at 60 per second. There is no camera: the gaze
 * point (percent of the calibrated area) is the one given to QLStub_SetGazePoint, the screen
 * centre at first, and the eyes are found while it is valid.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

#define QL_ERROR_OK 0
#define QL_ERROR_INVALID_DEVICE_ID 1
#define QL_ERROR_INVALID_POINTER 8
#define QL_ERROR_TIMEOUT_ELAPSED 9
#define QL_ERROR_DEVICE_NOT_STARTED 13

#define DEVICE_ID 1
#define FRAME_MS (1000.0 / 60)

typedef struct { float x, y; } QLXYPairFloat;
typedef struct { int x, y, width, height; } QLRectInt;
typedef struct {
    uint8_t Found, Calibrated;
    float PupilDiameter;
    QLXYPairFloat Pupil, Glint0, Glint1, GazePoint;
    void *Reserved[16];
} QLEyeData;
typedef struct {
    void *PixelData;
    int Width, Height;
    double Timestamp;
    int Gain, FrameNumber;
    QLRectInt ROI;
    float ScaleFactor;
    int PixelFrameNumber;
    void *Reserved[13];
} QLImageData;
typedef struct {
    uint8_t Valid;
    float x, y, LeftWeight, RightWeight;
    void *Reserved[16];
} QLWeightedGazePoint;
typedef struct {
    QLImageData ImageData;
    QLEyeData LeftEye, RightEye;
    QLWeightedGazePoint WeightedGazePoint;
    float Focus, Distance;
    int Bandwidth, DeviceId;
    void *Reserved[15];
} QLFrameData;

static int s_started;
static double s_startTime;
static int s_frameNumber;
static float s_gazeX = 50, s_gazeY = 50;
static int s_gazeValid = 1;

static double now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000.0 + ts.tv_nsec / 1e6;
}

void QLStub_SetGazePoint(float xPercent, float yPercent, int valid)
{
    s_gazeX = xPercent;
    s_gazeY = yPercent;
    s_gazeValid = valid;
}

int QLDevice_Enumerate(int *numDevices, int *deviceBuffer)
{
    if (numDevices == NULL || deviceBuffer == NULL)
        return QL_ERROR_INVALID_POINTER;
    if (*numDevices >= 1)
        deviceBuffer[0] = DEVICE_ID;
    *numDevices = 1;
    return QL_ERROR_OK;
}

int QLDevice_Start(int deviceID)
{
    if (deviceID != DEVICE_ID)
        return QL_ERROR_INVALID_DEVICE_ID;
    s_started = 1;
    s_startTime = now_ms();
    s_frameNumber = 0;
    return QL_ERROR_OK;
}

int QLDevice_Stop_All(void)
{
    s_started = 0;
    return QL_ERROR_OK;
}

int QLDevice_ApplyLastCalibration(int deviceID)
{
    return deviceID == DEVICE_ID ? QL_ERROR_OK : QL_ERROR_INVALID_DEVICE_ID;
}

/* Waits for the next frame, at most waitTime milliseconds, and fills it in. */
int QLDevice_GetFrame(int deviceID, int waitTime, QLFrameData *frame)
{
    if (deviceID != DEVICE_ID)
        return QL_ERROR_INVALID_DEVICE_ID;
    if (!s_started)
        return QL_ERROR_DEVICE_NOT_STARTED;
    if (frame == NULL)
        return QL_ERROR_INVALID_POINTER;
    double due = s_startTime + (s_frameNumber + 1) * FRAME_MS;
    double wait = due - now_ms();
    if (wait > waitTime)
        return QL_ERROR_TIMEOUT_ELAPSED;
    if (wait > 0) {
        struct timespec ts = { (time_t)(wait / 1000), (long)((wait - (long)(wait / 1000) * 1000) * 1e6) };
        nanosleep(&ts, NULL);
    }
    s_frameNumber++;

    memset(frame, 0, sizeof(*frame));
    frame->ImageData.Width = 640;
    frame->ImageData.Height = 480;
    frame->ImageData.Timestamp = s_frameNumber * FRAME_MS;
    frame->ImageData.FrameNumber = s_frameNumber;
    frame->ImageData.ScaleFactor = 1;
    frame->LeftEye.Found = frame->RightEye.Found = (uint8_t)s_gazeValid;
    frame->LeftEye.Calibrated = frame->RightEye.Calibrated = 1;
    if (s_gazeValid) {
        frame->LeftEye.PupilDiameter = frame->RightEye.PupilDiameter = 4;
        frame->LeftEye.Pupil.x = 256; frame->LeftEye.Pupil.y = 240;
        frame->RightEye.Pupil.x = 384; frame->RightEye.Pupil.y = 240;
        frame->LeftEye.GazePoint.x = frame->RightEye.GazePoint.x = s_gazeX;
        frame->LeftEye.GazePoint.y = frame->RightEye.GazePoint.y = s_gazeY;
    }
    frame->WeightedGazePoint.Valid = (uint8_t)s_gazeValid;
    frame->WeightedGazePoint.x = s_gazeX;
    frame->WeightedGazePoint.y = s_gazeY;
    frame->WeightedGazePoint.LeftWeight = frame->WeightedGazePoint.RightWeight = 0.5f;
    frame->Focus = 1;
    frame->Distance = 60;
    frame->Bandwidth = 100;
    frame->DeviceId = DEVICE_ID;
    return QL_ERROR_OK;
}
