/* Stand-in for native DLLs that the instrument drivers call and that do not exist here (mapped by <dllmap> in
   ComSoft.exe.config): the vendor's id-to-text converters IDTOSTRCONVERTER.dll, IDTOSTRCONVERTER_t330.dll and
   IDTOSTRCONVERTER_t324.dll (one table for the three: texts of the ids the stand-in instruments report), and the
   Windows SetupAPI/user32 calls of the 175/176 (2010) USB search, which finds the stand-in logger when the environment
   variable OBBERA_STANDIN_LOGGER is set; gdi32 GetDeviceCaps of the print paths. Strings are UTF-16 (CharSet.Unicode). Results: >= 0 found, -1 unknown id. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

typedef struct { uint32_t id; const char16_t *text; } entry;

static const entry units[] = {
    {1, u"°C"}, {2, u"°F"}, {4, u"%rH"}, {23, u"hPa"}, {24, u"mbar"}, {25, u"Pa"}, {40, u"m"}, {41, u"ft"}, {42, u"mm"},
    {43, u"in"}, {50, u"m²"}, {51, u"ft²"}, {52, u"cm²"}, {73, u"W"}, {130, u"%"}, {131, u"ppm"}, {132, u"mg/m³"}, {0, 0}};
static const entry views[] = {
    {257, u"T gas"}, {258, u"T air"}, {263, u"T instrument"}, {769, u"Draught"}, {1281, u"Power"}, {2305, u"O2"},
    {2306, u"CO"}, {2307, u"NO"}, {2310, u"NO2"}, {2311, u"SO2"}, {2313, u"CO2"}, {2316, u"qA"}, {2317, u"NOx"},
    {2318, u"H2"}, {2326, u"Lambda"}, {2329, u"CO undiluted"}, {2330, u"CO ambient"}, {0, 0}};
static const entry fuels[] = {{1, u"Natural gas"}, {2, u"Light oil"}, {3, u"Wood"}, {104, u"Room air"}, {0, 0}};
static const entry meastypes[] = {
    {0, u"Idle"}, {1, u"Flue gas"}, {2, u"Delta P"}, {3, u"Draught"}, {4, u"Flue gas before/after catalyst"},
    {5, u"Flue gas with smoke number"}, {6, u"Flue gas with delta P"}, {255, u"Unknown"}, {0, 0}};
static const entry countries[] = {
    {0, u"Neutral"}, {1, u"Germany"}, {2, u"United Kingdom"}, {3, u"France"}, {4, u"Spain"}, {5, u"Netherlands"},
    {6, u"Russia"}, {7, u"Japan"}, {8, u"Italy"}, {9, u"Poland"}, {10, u"Austria"}, {0, 0}};
static const entry countries_short[] = {
    {0, u"--"}, {1, u"DE"}, {2, u"GB"}, {3, u"FR"}, {4, u"ES"}, {5, u"NL"}, {6, u"RU"}, {7, u"JP"}, {8, u"IT"},
    {9, u"PL"}, {10, u"AT"}, {0, 0}};
static const entry languages[] = {{1, u"DE"}, {2, u"EN"}, {3, u"FR"}, {4, u"ES"}, {5, u"NL"}, {0, 0}};
static const entry sensors[] = {{10, u"O2"}, {11, u"CO (H2)"}, {12, u"NO"}, {13, u"NO2"}, {14, u"SO2"}, {15, u"CO2"}, {0, 0}};
static const entry assocs[] = {{0, u"no"}, {1, u"yes"}, {2, u"ok"}, {3, u"not ok"}, {0, 0}};

/* Copies the text for code into out (size: length with terminator); -1 when the table has no such id. */
static int lookup(const entry *table, uint32_t code, char16_t *out, uint32_t *size, uint32_t buffer_size)
{
    for (; table->text; table++) {
        if (table->id != code)
            continue;
        uint32_t length = 0;
        while (table->text[length])
            length++;
        *size = length + 1;
        if (out && buffer_size > 0) {
            uint32_t n = length < buffer_size - 1 ? length : buffer_size - 1;
            memcpy(out, table->text, n * sizeof(char16_t));
            out[n] = 0;
        }
        return 0;
    }
    *size = 0;
    if (out && buffer_size > 0)
        out[0] = 0;
    return -1;
}

#define LOOKUP(name, table) \
    int name(const char16_t *culture, uint32_t code, char16_t *out, uint32_t *size, uint32_t buffer_size) \
    { return lookup(table, code, out, size, buffer_size); }

LOOKUP(GetUnitsString, units)
LOOKUP(GetViewString, views)
LOOKUP(GetFuelString, fuels)
LOOKUP(GetSensString, sensors)
LOOKUP(GetMeasTypeString, meastypes)
LOOKUP(GetMeasTypeStringLng, meastypes)
LOOKUP(GetCtryStringLng, countries)
LOOKUP(GetCtryString, countries_short)
LOOKUP(GetLangString, languages)
LOOKUP(GetLangStringService, languages)
LOOKUP(GetAssocString, assocs)
LOOKUP(GetAssocPrintString, assocs)

/* SetupAPI / user32 of the 175/176 (2010) USB search */
static const char logger_path[] = "\\\\?\\usb#vid_128d&pid_0019#00012345#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";

intptr_t SetupDiGetClassDevsA(void *guid, uint32_t enumerator, intptr_t parent, uint32_t flags) { return 1; }
int SetupDiDestroyDeviceInfoList(intptr_t set) { return 1; }

int SetupDiEnumDeviceInterfaces(intptr_t set, intptr_t info, void *guid, uint32_t index, void *data)
{
    return index == 0 && getenv("OBBERA_STANDIN_LOGGER") != NULL;
}

/* detail: cbSize (int32) followed by the device path as text */
int SetupDiGetDeviceInterfaceDetail(intptr_t set, void *data, char *detail, uint32_t detail_size, uint32_t *required, intptr_t info)
{
    *required = 4 + sizeof logger_path;
    if (detail_size < *required)
        return 0;
    memcpy(detail + 4, logger_path, sizeof logger_path);
    return 1;
}

intptr_t FindWindow(const char *class_name, const char *window_name) { return 0; }
int ShowWindow(intptr_t window, int32_t show) { return 1; }
short GetKeyState(int32_t key) { return 0; } /* the form editor's Tab: Shift is not held */
void CoFreeUnusedLibraries(void) {}
int IsDebuggerPresent(void) { return 0; }

/* gdi32 GetDeviceCaps on a printer page: the hdc is Mono's Graphics.GetHdc, the libgdiplus graphics. Its origin is the
   paper's corner (physical offsets 0); HORZRES/VERTRES: its visible area in pixels, or A4 at its resolution where
   libgdiplus gives the page no bounds (PostScript pages). */
typedef struct { float x, y, width, height; } rectf;

int GetDeviceCaps(void *hdc, int32_t index)
{
    if (index != 8 && index != 10)
        return 0;
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
    int (*get_unit)(void *, int *) = dlsym(gdiplus, "GdipGetPageUnit");
    int (*set_unit)(void *, int) = dlsym(gdiplus, "GdipSetPageUnit");
    int (*get_bounds)(void *, rectf *) = dlsym(gdiplus, "GdipGetVisibleClipBounds");
    int (*get_dpi)(void *, float *) = dlsym(gdiplus, index == 8 ? "GdipGetDpiX" : "GdipGetDpiY");
    int unit = 2;
    rectf bounds = {0, 0, 0, 0};
    float dpi = 96;
    get_unit(hdc, &unit);
    set_unit(hdc, 2);
    get_bounds(hdc, &bounds);
    set_unit(hdc, unit);
    get_dpi(hdc, &dpi);
    if (bounds.width > 0 && bounds.height > 0)
        return (int)(index == 8 ? bounds.width : bounds.height);
    return (int)((index == 8 ? 210 : 297) / 25.4 * dpi);
}
