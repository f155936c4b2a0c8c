/* Replacement for the vendor's sp.dll: the spectrum processing that LorleTor calls (smoothing, wavelength,
 * shape and nonlinearity correction, CIE 1931 colour), written from its callers. */
#include <math.h>
#include <string.h>

#define SPECTRUM_SIZE 4096
#define MAX_LINEAR_FACTOR_NUM 100

typedef struct { int iFactorLenth; float *Factor; } FactorArraysp;

static float linearFactor[MAX_LINEAR_FACTOR_NUM];
static int linearLength;

static double polynomial(const float *c, int n, double x)
{
    double sum = 0, power = 1;
    for (int k = 0; k < n; k++, power *= x)
        sum += c[k] * power;
    return sum;
}

void gaussFilter(const int *in, float *out, int sigma)
{
    int reach = 3 * sigma;
    for (int i = 0; i < SPECTRUM_SIZE; i++)
    {
        double sum = 0, weights = 0;
        for (int j = -reach; j <= reach; j++)
        {
            int at = i + j < 0 ? 0 : (i + j >= SPECTRUM_SIZE ? SPECTRUM_SIZE - 1 : i + j);
            double w = sigma ? exp(-0.5 * j * j / ((double)sigma * sigma)) : 1;
            sum += w * in[at];
            weights += w;
        }
        out[i] = (float)(sum / weights);
    }
}

void wavelenthCalibration(float *lamda, FactorArraysp factor)
{
    for (int i = 0; i < SPECTRUM_SIZE; i++)
        lamda[i] = (float)polynomial(factor.Factor, factor.iFactorLenth, i);
}

void shapeCalibration(const float *in, float *out, FactorArraysp shape, int pixaddnum)
{
    for (int i = 0; i < SPECTRUM_SIZE; i++)
        out[i] = i < shape.iFactorLenth ? in[i] * shape.Factor[i] : in[i];
}

void setlinearpowerarray(FactorArraysp factor)
{
    linearLength = factor.iFactorLenth < MAX_LINEAR_FACTOR_NUM ? factor.iFactorLenth : MAX_LINEAR_FACTOR_NUM;
    memcpy(linearFactor, factor.Factor, linearLength * sizeof(float));
}

void linearCalibration(const float *in, float *out, FactorArraysp factor)
{
    for (int i = 0; i < SPECTRUM_SIZE; i++)
        out[i] = (float)(in[i] / polynomial(factor.Factor, factor.iFactorLenth, in[i]));
}

void linearCalibration_search(const float *in, float *out, int pixaddnum)
{
    FactorArraysp kept = { linearLength, linearFactor };
    linearCalibration(in, out, kept);
}

/* CIE 1931 2-degree colour-matching functions, multi-lobe Gaussian fit (Wyman, Sloan and Shirley, 2013). */
static double lobe(double l, double mean, double below, double above)
{
    double t = (l - mean) / (l < mean ? below : above);
    return exp(-0.5 * t * t);
}

void CIE1931(const float *lamda, const float *power, float *XYZ, int len)
{
    double X = 0, Y = 0, Z = 0;
    for (int i = 0; i < len; i++)
    {
        double l = lamda[i];
        double width = (lamda[i + 1 < len ? i + 1 : i] - lamda[i > 0 ? i - 1 : i]) / (i > 0 && i + 1 < len ? 2.0 : 1.0);
        double p = power[i] * width;
        X += p * (1.056 * lobe(l, 599.8, 37.9, 31.0) + 0.362 * lobe(l, 442.0, 16.0, 26.7) - 0.065 * lobe(l, 501.1, 20.4, 26.2));
        Y += p * (0.821 * lobe(l, 568.8, 46.9, 40.5) + 0.286 * lobe(l, 530.9, 16.3, 31.1));
        Z += p * (1.217 * lobe(l, 437.0, 11.8, 36.0) + 0.681 * lobe(l, 459.0, 26.0, 13.8));
    }
    XYZ[0] = (float)X;
    XYZ[1] = (float)Y;
    XYZ[2] = (float)Z;
}

void chromaTrans(const float *lamda, const float *power, float *xyz, int len)
{
    float XYZ[3];
    CIE1931(lamda, power, XYZ, len);
    double sum = XYZ[0] + XYZ[1] + XYZ[2];
    for (int k = 0; k < 3; k++)
        xyz[k] = (float)(XYZ[k] / sum);
}
