/* Stand-in for the spectrometer's Driver.dll (PT50030 family): two simulated units, no hardware.
 * It exports the functions that LorleTor's public methods reach, with the C types of their P/Invoke imports. */
#include <math.h>
#include <stdio.h>
#include <string.h>

#define SPECTRUM_SIZE 4096
#define PIXELS 2048
#define MAX_FACTORS 5000
#define UNSET 0xffff

typedef struct { int *array; int valid_flag; } Spectrumsp;
typedef struct { int iFactorLenth; float *Factor; } FactorArraysp;
typedef struct { float k; float b; } DarkFactor;
typedef struct { int iFactorLenth; DarkFactor *SDarkFactor; } DarkFactorArraysp;
typedef struct { char serial[128]; } device_descriptor;
typedef struct { int length; device_descriptor descriptor[10]; } spectrum_device_info;

typedef struct { int n; float f[MAX_FACTORS]; } Factors;
typedef struct { int n; DarkFactor f[MAX_FACTORS]; } DarkFactors;
typedef struct { DarkFactors dark; Factors shape, linear, wave; } Coefficients;

typedef struct {
    const char *serial;
    char manufacturer[12], date[8], pn[11], hardwareVersion[5], version[12], sn[16], caseTemp[5], boardTemp[5];
    unsigned char angle[2], gain, pixelAccumulation, lamp, xianDeng, xenonVoltage, xenonFrequency;
    int slitSize, tecTemperature, ccdFrequency, gpio, ldPower, ldDelay, xenonDelay, modelNum, attribute;
    int average, integrationTime, timeBase, timeIncrement, timeMinimum, timeMaximum;
    int usedStart, usedEnd, modbusInfo, waterTime, waterAverage, peakPixel, ready, subCfgLength, currentMeter;
    unsigned char tracePoints[20], amplifier[SPECTRUM_SIZE], customData[1024], subCfg[100];
    Coefficients stored;
    int frame[SPECTRUM_SIZE];
    float processed[SPECTRUM_SIZE], wavelength[SPECTRUM_SIZE];
} Unit;

static Unit units[2];
static Unit *current;
static Coefficients sdk;
static void *window;
static unsigned int noiseSeed = 1;

static void setup(Unit *u, const char *serial, const char *pn, const char *sn, int peakPixel)
{
    memcpy(u->manufacturer, "PT50030 SIM ", 12);
    memcpy(u->date, "20261201", 8);
    memcpy(u->pn, pn, 11);
    memcpy(u->hardwareVersion, "H1.00", 5);
    memcpy(u->version, "V1.0.0 SIM  ", 12);
    memcpy(u->sn, sn, 16);
    memcpy(u->caseTemp, "25.00", 5);
    memcpy(u->boardTemp, "31.50", 5);
    u->serial = serial;
    u->angle[0] = 0;
    u->angle[1] = 0;
    u->gain = 1;
    u->pixelAccumulation = 1;
    u->lamp = 1;
    u->tecTemperature = -10;
    u->ccdFrequency = 1000;
    u->slitSize = 25;
    u->average = 1;
    u->integrationTime = 10000;
    u->timeBase = 1;
    u->timeIncrement = 1;
    u->timeMinimum = 10;
    u->timeMaximum = 60000000;
    u->usedStart = UNSET;
    u->usedEnd = UNSET;
    u->modbusInfo = 433;
    u->waterTime = 100;
    u->waterAverage = 1;
    memset(u->tracePoints, 0xff, sizeof(u->tracePoints));
    u->peakPixel = peakPixel;

    Coefficients *c = &u->stored;
    c->dark.n = c->shape.n = PIXELS;
    for (int i = 0; i < PIXELS; i++)
    {
        c->dark.f[i].k = 0.002f + 0.0005f * (float)sin(i / 50.0);
        c->dark.f[i].b = 1000.0f + 20.0f * (float)sin(i / 13.0);
        c->shape.f[i] = 1.0f;
    }
    c->linear.n = 1;
    c->linear.f[0] = 1.0f;
    c->wave.n = 4;
    c->wave.f[0] = 350.0f;
    c->wave.f[1] = 0.33f;
    c->wave.f[2] = 1.2e-5f;
    c->wave.f[3] = -3e-9f;
}

__attribute__((constructor)) static void plugIn(void)
{
    setup(&units[0], "USB-SIM-0001", "ATP5020P001", "SIM0000000000001", 700);
    setup(&units[1], "USB-SIM-0002", "ATP5020P002", "SIM0000000000002", 1300);
    current = &units[0];
}

static Unit *unit(const char *serial)
{
    if (!serial)
        return current;
    for (int i = 0; i < 2; i++)
        if (strcmp(units[i].serial, serial) == 0)
            return &units[i];
    return NULL;
}

/* One frame: the dark level k*t+b plus, when lit, a smooth continuum with one emission peak, averaged and clipped. */
static int acquire(Unit *u, int integrationTime, int lit)
{
    if (!u)
        return 0;
    u->integrationTime = integrationTime;
    int average = u->average > 0 ? u->average : 1;
    double ms = integrationTime / 1000.0;
    memset(u->frame, 0, sizeof(u->frame));
    for (int i = 0; i < PIXELS; i++)
    {
        double signal = 0;
        if (i < u->stored.dark.n)
            signal = u->stored.dark.f[i].k * integrationTime + u->stored.dark.f[i].b;
        if (lit && u->lamp)
        {
            double c = (i - 1024) / 700.0, p = (i - u->peakPixel) / 4.0;
            signal += ms * (300.0 * exp(-c * c) + 3000.0 * exp(-p * p));
        }
        double noise = 0;
        for (int a = 0; a < average; a++)
        {
            noiseSeed = noiseSeed * 1103515245u + 12345u;
            noise += ((noiseSeed >> 16) % 9) - 4.0;
        }
        signal += noise / average;
        u->frame[i] = signal > 65535 ? 65535 : (int)signal;
    }
    u->ready = 1;
    return 1;
}

static void copyFactors(Factors *to, FactorArraysp from)
{
    to->n = from.iFactorLenth < MAX_FACTORS ? from.iFactorLenth : MAX_FACTORS;
    memcpy(to->f, from.Factor, to->n * sizeof(float));
}

static void copyDark(DarkFactors *to, DarkFactorArraysp from)
{
    to->n = from.iFactorLenth < MAX_FACTORS ? from.iFactorLenth : MAX_FACTORS;
    memcpy(to->f, from.SDarkFactor, to->n * sizeof(DarkFactor));
}

static FactorArraysp factors(Factors *f)
{
    FactorArraysp a = { f->n, f->f };
    return a;
}

static DarkFactorArraysp darks(DarkFactors *f)
{
    DarkFactorArraysp a = { f->n, f->f };
    return a;
}

static float *wavelength(Unit *u)
{
    for (int i = 0; i < SPECTRUM_SIZE; i++)
    {
        double sum = 0, power = 1;
        for (int k = 0; k < u->stored.wave.n; k++, power *= i)
            sum += u->stored.wave.f[k] * power;
        u->wavelength[i] = (float)sum;
    }
    return u->wavelength;
}

/* The unit's own steps: dark deduction, nonlinearity, shape and a moving-average smoothing of half-width smoothLevel. */
static float *process(Unit *u, const int *data, int smoothLevel, int deductDark, int nonlinear, int shape)
{
    static float step[SPECTRUM_SIZE];
    if (!u)
        return NULL;
    Coefficients *c = &u->stored;
    for (int i = 0; i < SPECTRUM_SIZE; i++)
    {
        double x = data[i];
        if (deductDark && i < c->dark.n)
            x -= c->dark.f[i].k * u->integrationTime + c->dark.f[i].b;
        if (nonlinear)
        {
            double sum = 0, power = 1;
            for (int k = 0; k < c->linear.n; k++, power *= x)
                sum += c->linear.f[k] * power;
            x /= sum;
        }
        if (shape && i < c->shape.n)
            x *= c->shape.f[i];
        step[i] = (float)x;
    }
    for (int i = 0; i < SPECTRUM_SIZE; i++)
    {
        double sum = 0;
        int count = 0;
        for (int j = i - smoothLevel; j <= i + smoothLevel; j++)
            if (j >= 0 && j < SPECTRUM_SIZE)
            {
                sum += step[j];
                count++;
            }
        u->processed[i] = (float)(sum / count);
    }
    return u->processed;
}

static Spectrumsp spectrum(Unit *u)
{
    static int none[SPECTRUM_SIZE];
    Spectrumsp s = { u ? u->frame : none, u ? 1 : 0 };
    return s;
}

static int copyOut(unsigned char *out, const void *field, int size)
{
    memcpy(out, field, size);
    return 1;
}

static void formatTemperature(unsigned char *out, int temperature)
{
    char text[8];
    snprintf(text, sizeof(text), "%5.1f", (double)temperature);
    memcpy(out, text, 5);
}

/* Connection */
unsigned char openSpectraMeter(void) { return 1; }
unsigned char findSpectraMeter(void) { return 1; }
unsigned char closeSpectraMeter(void) { return 1; }
int openAllSpectroMeter(void) { return 1; }
int closeAllSpectroMeter(void) { return 1; }
int openSpectroMeterBySerial(const char *serial) { return unit(serial) != NULL; }
int closeSpectroMeterBySerial(const char *serial) { return unit(serial) != NULL; }
int findSpectraMeterBySerial(const char *serial) { return unit(serial) != NULL; }
int initializeAll(void) { return 0; }
int initializeBySerial(const char *serial) { return unit(serial) ? 0 : -1; }
unsigned char SetWnd(void *hWnd) { window = hWnd; return 1; }
void *GetWnd(void) { return window; }

int initialize(void)
{
    sdk = current->stored;
    return 0;
}

void findSpectraMeters(spectrum_device_info *info)
{
    memset(info, 0, sizeof(*info));
    info->length = 2;
    for (int i = 0; i < 2; i++)
        strcpy(info->descriptor[i].serial, units[i].serial);
}

int switchSpectraMeters(const char *serial)
{
    Unit *u = unit(serial);
    if (u)
        current = u;
    return u != NULL;
}

int SetDeviceProperty(const char *pn, int modelNum, int maximumIntegration)
{
    current->modelNum = modelNum;
    current->timeMaximum = maximumIntegration;
    return 1;
}

/* Identity and state */
unsigned char getManufacturers(unsigned char *out) { return copyOut(out, current->manufacturer, 12); }
unsigned char getProductDate(unsigned char *out) { return copyOut(out, current->date, 8); }
unsigned char getProductPN(unsigned char *out) { return copyOut(out, current->pn, 11); }
unsigned char getProductSN(unsigned char *out) { return copyOut(out, current->sn, 16); }
unsigned char getVersion(unsigned char *out) { return copyOut(out, current->version, 12); }
unsigned char getCircuitboardTemperature(unsigned char *out) { return copyOut(out, current->boardTemp, 5); }
int getCaseTEMP(unsigned char *out) { return copyOut(out, current->caseTemp, 5); }
unsigned char readAngle(unsigned char *out) { return copyOut(out, current->angle, 2); }
unsigned char setProductDate(const unsigned char *in) { memcpy(current->date, in, 8); return 1; }
unsigned char setProductPN(const unsigned char *in) { memcpy(current->pn, in, 11); return 1; }
unsigned char setProductSN(const unsigned char *in) { memcpy(current->sn, in, 16); return 1; }
unsigned char setHardwareVersion(const unsigned char *in) { memcpy(current->hardwareVersion, in, 5); return 1; }
unsigned char setSlitSize(int size) { current->slitSize = size; return 1; }
int getSlitSize(void) { return current->slitSize; }
unsigned char setCCDTecTemperature(int temperature) { current->tecTemperature = temperature; return 1; }
unsigned char getCCDTecTemperature(unsigned char *out) { formatTemperature(out, current->tecTemperature); return 1; }
int getAttribute(void) { return current->attribute; }
int getProductPNBySerial(const char *serial, unsigned char *out) { Unit *u = unit(serial); return u && copyOut(out, u->pn, 11); }
int getProductSNBySerial(const char *serial, unsigned char *out) { Unit *u = unit(serial); return u && copyOut(out, u->sn, 16); }
int getCaseTEMPBySerial(const char *serial, unsigned char *out) { Unit *u = unit(serial); return u && copyOut(out, u->caseTemp, 5); }
int getAttributeBySerial(const char *serial) { Unit *u = unit(serial); return u ? u->attribute : -1; }

int setCCDTecTEMPBySerial(const char *serial, int temperature)
{
    Unit *u = unit(serial);
    if (u)
        u->tecTemperature = temperature;
    return u != NULL;
}

int getCCDTecTEMPBySerial(const char *serial, unsigned char *out)
{
    Unit *u = unit(serial);
    if (u)
        formatTemperature(out, u->tecTemperature);
    return u != NULL;
}

/* Acquisition settings */
unsigned char setIntegrationTime(int time) { current->integrationTime = time; return 1; }
int getActualIntegrationTime(void) { return current->integrationTime; }
int getIntegrationTimeBase(void) { return current->timeBase; }
int getIntegrationTimeIncrement(void) { return current->timeIncrement; }
int getIntegrationTimeMaximum(void) { return current->timeMaximum; }
int getIntegrationTimeMinimum(void) { return current->timeMinimum; }
unsigned char setAverage(int num) { current->average = num; return 1; }
unsigned char setPixelAccumulation(int num) { current->pixelAccumulation = (unsigned char)num; return 1; }
unsigned char readPixelAccumulation(unsigned char *out) { out[0] = current->pixelAccumulation; return 1; }
unsigned char setGain(int gain) { current->gain = (unsigned char)gain; return 1; }
unsigned char readGain(unsigned char *out) { out[0] = current->gain; return 1; }
int getCCDFrequency(void) { return current->ccdFrequency; }
unsigned char setGPIOEnable(int data) { current->gpio = data; return 1; }
unsigned char setLAMPEnable(unsigned char enable) { current->lamp = enable; return 1; }
unsigned char setXianDeng(unsigned char voltage) { current->xianDeng = voltage; return 1; }
unsigned char setDelayLDTime(int time) { current->ldDelay = time; return 1; }
unsigned char setLDPower(int power) { current->ldPower = power; return 1; }
unsigned char setModelNum(int modelNum) { current->modelNum = modelNum; return 1; }
int setXenonLampVoltage(unsigned char voltage) { current->xenonVoltage = voltage; return 1; }
int setXenonLampDelay(int delay) { current->xenonDelay = delay; return 1; }
unsigned char getXenonFrequency(void) { return current->xenonFrequency; }
int setXenonFrequency(unsigned char frequency) { current->xenonFrequency = frequency; return 1; }
int getActualIntegrationTimeBySerial(const char *serial) { Unit *u = unit(serial); return u ? u->integrationTime : -1; }
int getIntegrationTimeMaximumBySerial(const char *serial) { Unit *u = unit(serial); return u ? u->timeMaximum : -1; }
int getIntegrationTimeMinimumBySerial(const char *serial) { Unit *u = unit(serial); return u ? u->timeMinimum : -1; }

int setIntegrationTimeBySerial(const char *serial, int time)
{
    Unit *u = unit(serial);
    if (u)
        u->integrationTime = time;
    return u != NULL;
}

int setAverageBySerial(const char *serial, int num)
{
    Unit *u = unit(serial);
    if (u)
        u->average = num;
    return u != NULL;
}

int setGPIOEnableBySerial(const char *serial, int data)
{
    Unit *u = unit(serial);
    if (u)
        u->gpio = data;
    return u != NULL;
}

/* Acquisition */
unsigned char getSpectrum(int time) { return acquire(current, time, 1); }
int getDarkSpectrum(int time) { return acquire(current, time, 0); }
unsigned char getExtTrigSpectrum(int time) { return acquire(current, time, 1); }
unsigned char getSpectrumLaman(int time) { return acquire(current, time, 1); }
unsigned char getDarkLaman(int time) { return acquire(current, time, 0); }
unsigned char getSpectrumTurnOffLamp(int time) { return acquire(current, time, 0); }
int startScan(int time) { return acquire(current, time, 1); }
void stopexttrig(void) { }
Spectrumsp ReadSpectrum(void) { return spectrum(current); }
Spectrumsp getSpectrumdata(void) { return spectrum(current); }
int getSpectrumDataReadyFlag(void) { return current->ready; }
unsigned char ClearSpectrumDataReadyFlag(void) { current->ready = 0; return 1; }
int getSpectrumBySerial(const char *serial, int time) { return acquire(unit(serial), time, 1); }
int getDarkSpectrumBySerial(const char *serial, int time) { return acquire(unit(serial), time, 0); }
int getExtTrigSpectrumBySerial(const char *serial, int time) { return acquire(unit(serial), time, 1); }
void stopExtTrigBySerial(const char *serial) { }
Spectrumsp readSpectrumBySerial(const char *serial) { return spectrum(unit(serial)); }
int getSpectrumDataReadyFlagBySerial(const char *serial) { Unit *u = unit(serial); return u ? u->ready : -1; }

int clearSpectrumDataReadyFlagBySerial(const char *serial)
{
    Unit *u = unit(serial);
    if (u)
        u->ready = 0;
    return u != NULL;
}

/* Processing */
void deductDark(const int *original, DarkFactorArraysp dark, int *out, int time)
{
    for (int i = 0; i < SPECTRUM_SIZE; i++)
        out[i] = i < dark.iFactorLenth ? (int)(original[i] - (dark.SDarkFactor[i].k * time + dark.SDarkFactor[i].b)) : original[i];
}

float *dataProcess(const int *data, int smoothLevel, int deductDark, int nonlinear, int shape)
{
    return process(current, data, smoothLevel, deductDark, nonlinear, shape);
}

float *dataProcessBySerial(const char *serial, const int *data, int smoothLevel, int deductDark, int nonlinear, int shape)
{
    return process(unit(serial), data, smoothLevel, deductDark, nonlinear, shape);
}

float *getWavelengthBySerial(const char *serial)
{
    Unit *u = unit(serial);
    return u ? wavelength(u) : NULL;
}

/* Correction coefficients: in the unit (write/read) and in the SDK (set/get) */
unsigned char writeDarkCoefficientsToSpectrometer(DarkFactorArraysp a) { copyDark(&current->stored.dark, a); return 1; }
DarkFactorArraysp readDarkCoefficientsFromSpectrometer(void) { return darks(&current->stored.dark); }
void setDarkCorrectionCoefficient(DarkFactorArraysp a) { copyDark(&sdk.dark, a); }
DarkFactorArraysp getDarkCorrectionCoefficient(void) { return darks(&sdk.dark); }
unsigned char writeShapeCoefficientsToSpectrometer(FactorArraysp a) { copyFactors(&current->stored.shape, a); return 1; }
FactorArraysp readShapeCoefficientsFromSpectrometer(void) { return factors(&current->stored.shape); }
void setShapeCorrectionCoefficient(FactorArraysp a) { copyFactors(&sdk.shape, a); }
FactorArraysp getShapeCorrectionCoefficient(void) { return factors(&sdk.shape); }
unsigned char writeNonlinearityCoefficientsToSpectrometer(FactorArraysp a) { copyFactors(&current->stored.linear, a); return 1; }
FactorArraysp readNonlinearityCoefficientsFromSpectrometer(void) { return factors(&current->stored.linear); }
void setNonlinearityCorrectionCoefficient(FactorArraysp a) { copyFactors(&sdk.linear, a); }
FactorArraysp getNonlinearityCorrectionCoefficient(void) { return factors(&sdk.linear); }
unsigned char writeWavelengthCoefficientsToSpectrometer(FactorArraysp a) { copyFactors(&current->stored.wave, a); return 1; }
FactorArraysp readWavelengthCoefficientsFromSpectrometer(void) { return factors(&current->stored.wave); }
void setWavelengthCorrectionCoefficient(FactorArraysp a) { copyFactors(&sdk.wave, a); }
FactorArraysp getWavelengthCorrectionCoefficient(void) { return factors(&sdk.wave); }

int writeWavelengthCoefficientsToSpectrometerBySerial(const char *serial, FactorArraysp a)
{
    Unit *u = unit(serial);
    if (u)
        copyFactors(&u->stored.wave, a);
    return u != NULL;
}

/* Water analysis and water OEM */
int getModbusInfo(void) { return current->modbusInfo; }
int getIntegrationTimeWaterAnalysis(void) { return current->waterTime; }
int setIntegrationTimeWaterAnalysis(int value) { current->waterTime = value; return 1; }
int getAverageTimeWaterAnalysis(void) { return current->waterAverage; }
int setAverageTimeWaterAnalysis(int value) { current->waterAverage = value; return 1; }
int getTracePointWaterAnalysis(unsigned char *out) { memcpy(out, current->tracePoints, 20); return 1; }
int getUsedPixelStart(void) { return current->usedStart; }
int getUsedPixelEnd(void) { return current->usedEnd; }

/* The first byte that LorleTor packs is the number of points; the 20 bytes after it are what it parses back. */
int setTracePointWaterAnalysis(const unsigned char *in, int length)
{
    if (length < 21)
        return 0;
    memcpy(current->tracePoints, in + 1, 20);
    return 1;
}

int setUsedPixel(int start, int end)
{
    current->usedStart = start;
    current->usedEnd = end;
    return 1;
}

int setPixelAmplifier(const unsigned char *in, int length)
{
    if (length < 1 || length > SPECTRUM_SIZE)
        return 0;
    memcpy(current->amplifier, in, length);
    return 1;
}

int getPixelAmplifier(unsigned char *out, int length)
{
    memcpy(out, current->amplifier, length);
    return 1;
}

/* Sub-spectrometers: the configuration is [count] then 8 bytes each (start, end big-endian, gain float);
 * the count answer is [count], each part's pixel count, then its start and end, all 16-bit big-endian. */
int setSubSpectrometerCfg(const unsigned char *in, int length)
{
    if (length < 1 || length > 100)
        return 0;
    memcpy(current->subCfg, in, length);
    current->subCfgLength = length;
    return 1;
}

int getSubSpectrometerCfg(unsigned char *out, int length)
{
    if (!current->subCfgLength || length < current->subCfgLength)
        return 0;
    memcpy(out, current->subCfg, current->subCfgLength);
    return 1;
}

int getSubSpectrometerCount(unsigned char *out, int length)
{
    int count = current->subCfg[0];
    if (!current->subCfgLength || length < 1 + count * 6)
        return 0;
    out[0] = (unsigned char)count;
    for (int i = 0; i < count; i++)
    {
        const unsigned char *part = current->subCfg + i * 8 + 1;
        int start = (part[0] << 8) + part[1], end = (part[2] << 8) + part[3], total = end - start + 1;
        int values[3] = { total, start, end }, at[3] = { i, count + i * 2, count + i * 2 + 1 };
        for (int v = 0; v < 3; v++)
        {
            out[at[v] * 2 + 1] = (unsigned char)(values[v] >> 8);
            out[at[v] * 2 + 2] = (unsigned char)values[v];
        }
    }
    return 1;
}

int setCurrentMeter(unsigned char meterIndex)
{
    current->currentMeter = meterIndex;
    return 1;
}

int refreshAfterCurrentMeterChange(void) { return 1; }

/* Custom data */
int readCustomData(unsigned char *data, int count)
{
    memcpy(data, current->customData, count);
    return 1;
}

int writeCustomData(const unsigned char *data, int count)
{
    memcpy(current->customData, data, count);
    return 1;
}
