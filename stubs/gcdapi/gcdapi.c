/*
 * Stand-in for gcdapi.dll, the controller adapter's library (a device: it is not rebuilt here).
 * Written from its caller, src/BririviaGame/TitanOne.device.cs: the five exports that it binds,
 * with the report layout that it declares. There is no adapter: the "physical controller" is a set
 * of 30 input values, neutral (0) unless a test sets them, and each write keeps the 36 output
 * values. Two extra exports let a test set the inputs and read the outputs back.
 * Built with gcc as libgcdapi.so by BririviaGame.csproj when not on Windows.
 */
#include <stdint.h>
#include <string.h>

#define INPUT_TOTAL 30
#define OUTPUT_TOTAL 36

/* TitanOneDevice.ControllerInput and TitanOneDevice.GCAPI_REPORT, in the same order. */
typedef struct {
    int8_t value;
    int8_t previous_value;
    uint32_t press_time;
} controller_input;

typedef struct {
    uint8_t console;
    uint8_t controller;
    uint8_t led[4];
    uint8_t rumble[2];
    uint8_t battery_level;
    controller_input inputs[INPUT_TOTAL];
} report;

static int loaded;
static int8_t inputs[INPUT_TOTAL];
static int8_t previous_inputs[INPUT_TOTAL];
static int8_t outputs[OUTPUT_TOTAL];

/* Loading starts a new session: all outputs neutral. */
uint8_t gcdapi_Load(void)
{
    memset(outputs, 0, OUTPUT_TOTAL);
    loaded = 1;
    return 1;
}

void gcdapi_Unload(void)
{
    loaded = 0;
}

int gcapi_IsConnected(void)
{
    return loaded;
}

int gcapi_Write(const int8_t *output)
{
    if (!loaded)
        return 0;
    memcpy(outputs, output, OUTPUT_TOTAL);
    return 1;
}

int gcapi_Read(report *report)
{
    if (!loaded)
        return 0;
    memset(report, 0, sizeof *report);
    for (int i = 0; i < INPUT_TOTAL; ++i) {
        report->inputs[i].value = inputs[i];
        report->inputs[i].previous_value = previous_inputs[i];
        previous_inputs[i] = inputs[i];
    }
    return 1;
}

/* Test hooks: move one input of the physical controller; copy out the last 36 outputs written. */
void gcdstub_SetInput(int index, int8_t value)
{
    if (0 <= index && index < INPUT_TOTAL)
        inputs[index] = value;
}

void gcdstub_GetOutputs(int8_t *copy)
{
    memcpy(copy, outputs, OUTPUT_TOTAL);
}
