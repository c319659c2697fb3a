/*
 * Stand-in for tobii_stream_engine.dll, the Tobii eye tracker's Stream Engine (a device's library,
 * not in the repository and not obtainable here). Built with gcc into libtobii_stream_engine.so,
 * which Mono loads for DllImport("tobii_stream_engine.dll"). It holds the calls TobiiClient makes:
 * one local device, the gaze point stream at 60 points per second and the callback pump. There is
 * no camera: the gaze point stays at the centre of the display area.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define TOBII_ERROR_NO_ERROR 0
#define TOBII_ERROR_CONNECTION_FAILED 5
#define TOBII_ERROR_TIMED_OUT 6
#define TOBII_ERROR_INVALID_PARAMETER 8

#define DEVICE_URL "tobii-prp://stand-in"
#define FRAME_US (1000000 / 60)

typedef struct { int64_t timestamp_us; int validity; float position_xy[2]; } tobii_gaze_point_t;
typedef void (*tobii_device_url_receiver_t)(char const *url, void *user_data);
typedef void (*tobii_gaze_point_callback_t)(tobii_gaze_point_t const *gaze_point, void *user_data);
typedef struct { int unused; } tobii_api_t;
typedef struct {
    tobii_gaze_point_callback_t callback;
    void *user_data;
    int64_t last_point_us;
} tobii_device_t;

static int64_t now_us(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000000 + ts.tv_nsec / 1000;
}

int tobii_api_create(tobii_api_t **api, void const *custom_alloc, void const *custom_log)
{
    if (api == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    *api = calloc(1, sizeof(tobii_api_t));
    return TOBII_ERROR_NO_ERROR;
}

int tobii_api_destroy(tobii_api_t *api)
{
    free(api);
    return TOBII_ERROR_NO_ERROR;
}

int tobii_enumerate_local_device_urls(tobii_api_t *api, tobii_device_url_receiver_t receiver, void *user_data)
{
    if (api == NULL || receiver == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    receiver(DEVICE_URL, user_data);
    return TOBII_ERROR_NO_ERROR;
}

int tobii_device_create(tobii_api_t *api, char const *url, int field_of_use, tobii_device_t **device)
{
    if (api == NULL || url == NULL || device == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    if (strcmp(url, DEVICE_URL) != 0)
        return TOBII_ERROR_CONNECTION_FAILED;
    *device = calloc(1, sizeof(tobii_device_t));
    return TOBII_ERROR_NO_ERROR;
}

int tobii_device_destroy(tobii_device_t *device)
{
    free(device);
    return TOBII_ERROR_NO_ERROR;
}

int tobii_gaze_point_subscribe(tobii_device_t *device, tobii_gaze_point_callback_t callback, void *user_data)
{
    if (device == NULL || callback == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    device->callback = callback;
    device->user_data = user_data;
    return TOBII_ERROR_NO_ERROR;
}

int tobii_gaze_point_unsubscribe(tobii_device_t *device)
{
    if (device == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    device->callback = NULL;
    return TOBII_ERROR_NO_ERROR;
}

/* Sleeps until the first device has a gaze point due. */
int tobii_wait_for_callbacks(int device_count, tobii_device_t *const *devices)
{
    if (device_count < 1 || devices == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    int64_t wait = devices[0]->last_point_us + FRAME_US - now_us();
    if (wait > 0) {
        struct timespec ts = { (time_t)(wait / 1000000), (long)(wait % 1000000) * 1000 };
        nanosleep(&ts, NULL);
    }
    return TOBII_ERROR_NO_ERROR;
}

int tobii_device_process_callbacks(tobii_device_t *device)
{
    if (device == NULL)
        return TOBII_ERROR_INVALID_PARAMETER;
    int64_t now = now_us();
    if (device->callback != NULL && now - device->last_point_us >= FRAME_US) {
        tobii_gaze_point_t point = { now, 1, { 0.5f, 0.5f } };
        device->last_point_us = now;
        device->callback(&point, device->user_data);
    }
    return TOBII_ERROR_NO_ERROR;
}
