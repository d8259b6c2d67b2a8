/*
 * Stand-in for the runtime's native RtUtility4.0.dll, built by gcc into libRtUtility4.0.so.
 * It holds only the exports that RTUtility.cs and Product.cs import, and answers them from
 * this machine: errno texts, /proc/cpuinfo, sysconf, /sys topology, the caller's groups,
 * env RTX64DIR, and the product list in the text file that env RTX64_COMPONENTS names
 * ("CODE MAJOR.MINOR Friendly name", one a line). The help viewer is a host: a help topic
 * is printed on stdout. Each failure returns false and sets errno.
 */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <glob.h>
#include <grp.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef uint16_t wchar16;

static void to_wide(wchar16 *dst, const char *src)
{
  while ((*dst++ = (unsigned char)*src++) != 0) { }
}

static void to_narrow(char *dst, const wchar16 *src, size_t cap)
{
  size_t i = 0;
  for (; src[i] != 0 && i + 1 < cap; i++) dst[i] = (char)src[i];
  dst[i] = 0;
}

static size_t wide_length(const wchar16 *s)
{
  size_t n = 0;
  while (s[n] != 0) n++;
  return n;
}

uint8_t ErrorCodeToStringW(uint32_t errorCode, wchar16 *message, size_t messageCharCount)
{
  char text[1024];
  int error = strerror_r((int)errorCode, text, sizeof text);
  if (error == 0 && strlen(text) + 1 > messageCharCount) error = ERANGE;
  if (error != 0) { errno = error; return 0; }
  to_wide(message, text);
  return 1;
}

typedef struct
{
  uint32_t size;
  uint8_t CATResID_L3, CATResID_L2, CATResID_MBA, EnergyPerformanceBias;
} CPU_ID_INFO;

uint8_t GetCPUIDInfo(CPU_ID_INFO *info)
{
  if (info->size != sizeof(CPU_ID_INFO)) { errno = EINVAL; return 0; }
  info->CATResID_L3 = info->CATResID_L2 = info->CATResID_MBA = info->EnergyPerformanceBias = 0;
  FILE *f = fopen("/proc/cpuinfo", "r");
  if (f == NULL) return 0;
  char line[8192];
  while (fgets(line, sizeof line, f) != NULL)
  {
    char *words = strchr(line, ':'), *save = NULL;
    if (strncmp(line, "flags", 5) != 0 || words == NULL) continue;
    for (char *word = strtok_r(words + 1, " \t\n", &save); word != NULL; word = strtok_r(NULL, " \t\n", &save))
    {
      if (strcmp(word, "cat_l3") == 0) info->CATResID_L3 = 1;
      else if (strcmp(word, "cat_l2") == 0) info->CATResID_L2 = 1;
      else if (strcmp(word, "mba") == 0) info->CATResID_MBA = 1;
      else if (strcmp(word, "epb") == 0) info->EnergyPerformanceBias = 1;
    }
    break;
  }
  fclose(f);
  return 1;
}

int8_t GetNumberOfLogicalCores(uint32_t *numCores)
{
  long n = sysconf(_SC_NPROCESSORS_ONLN);
  if (n < 1) return 0;
  *numCores = (uint32_t)n;
  return 1;
}

size_t LocalMemoryUsableRAM(void)
{
  return (size_t)sysconf(_SC_PHYS_PAGES) * (size_t)sysconf(_SC_PAGESIZE);
}

static long read_number(const char *path)
{
  long value = -1;
  FILE *f = fopen(path, "r");
  if (f == NULL) return -1;
  if (fscanf(f, "%ld", &value) != 1) value = -1;
  fclose(f);
  return value;
}

uint8_t IsHyperThreadingOn(uint8_t *isHyperThreadingOn, uint32_t *physicalCores, uint32_t *logicalCores)
{
  if (!GetNumberOfLogicalCores(logicalCores)) return 0;
  glob_t dirs;
  if (glob("/sys/devices/system/cpu/cpu[0-9]*/topology", 0, NULL, &dirs) != 0) { errno = ENOENT; return 0; }
  long (*pairs)[2] = calloc(dirs.gl_pathc, sizeof *pairs);
  size_t distinct = 0;
  char path[512];
  for (size_t i = 0; pairs != NULL && i < dirs.gl_pathc; i++)
  {
    snprintf(path, sizeof path, "%s/physical_package_id", dirs.gl_pathv[i]);
    long package = read_number(path);
    snprintf(path, sizeof path, "%s/core_id", dirs.gl_pathv[i]);
    long core = read_number(path);
    size_t j = 0;
    while (j < distinct && (pairs[j][0] != package || pairs[j][1] != core)) j++;
    if (j == distinct) { pairs[distinct][0] = package; pairs[distinct][1] = core; distinct++; }
  }
  free(pairs);
  globfree(&dirs);
  if (distinct == 0) { errno = ENOMEM; return 0; }
  *physicalCores = (uint32_t)distinct;
  *isHyperThreadingOn = *logicalCores > *physicalCores;
  return 1;
}

static int in_group(const char *name)
{
  struct group *g = getgrnam(name);
  if (g == NULL) return 0;
  if (getegid() == g->gr_gid) return 1;
  gid_t groups[256];
  int n = getgroups(256, groups);
  for (int i = 0; i < n; i++)
    if (groups[i] == g->gr_gid) return 1;
  return 0;
}

uint8_t GetProcessRTX64GroupMembership(void *processHandle, int32_t *isRtx64Administrator, int32_t *isRtx64User)
{
  if (processHandle == NULL) { errno = EINVAL; return 0; }
  *isRtx64Administrator = geteuid() == 0 || in_group("rtx64admin");
  *isRtx64User = *isRtx64Administrator || in_group("rtx64user");
  return 1;
}

uint8_t GetRtx64DirW(wchar16 *rtx64Dir, int32_t *bufferSize)
{
  const char *dir = getenv("RTX64DIR");
  if (dir == NULL) { errno = ENOENT; return 0; }
  int32_t needed = (int32_t)strlen(dir) + 1;
  if (*bufferSize < needed) { *bufferSize = needed; errno = ERANGE; return 0; }
  to_wide(rtx64Dir, dir);
  return 1;
}

static uint8_t open_help(const char *book, const wchar16 *topicId)
{
  char topic[32];
  size_t n = wide_length(topicId);
  if (n == 0 || n >= sizeof topic) { errno = EINVAL; return 0; }
  for (size_t i = 0; i < n; i++)
    if (topicId[i] < '0' || topicId[i] > '9') { errno = EINVAL; return 0; }
  to_narrow(topic, topicId, sizeof topic);
  printf("%s help: topic %s\n", book, topic);
  fflush(stdout);
  return 1;
}

uint8_t OpenHelpTopicW(const wchar16 *topicId) { return open_help("main", topicId); }
uint8_t OpenRuntimeHelpTopicW(const wchar16 *topicId) { return open_help("runtime", topicId); }
uint8_t OpenSDKHelpTopicW(const wchar16 *topicId) { return open_help("SDK", topicId); }

/*
 * Looks the product up in the RTX64_COMPONENTS list; major or minor -1 matches any. Returns 1
 * and its name when listed, 0 when not (or when the list is unset), -1 with errno when the list
 * can't be read or the name doesn't fit nameSize chars.
 */
static int find_product(const char *code, long major, long minor, char *name, size_t nameSize)
{
  const char *list = getenv("RTX64_COMPONENTS");
  if (list == NULL) return 0;
  FILE *f = fopen(list, "r");
  if (f == NULL) return -1;
  char line[1024], listed[64];
  unsigned listedMajor, listedMinor;
  int found = 0, skip;
  while (!found && fgets(line, sizeof line, f) != NULL)
  {
    if (sscanf(line, "%63s %u.%u %n", listed, &listedMajor, &listedMinor, &skip) != 3) continue;
    if (strcmp(listed, code) != 0 || (major >= 0 && listedMajor != major) || (minor >= 0 && listedMinor != minor)) continue;
    line[strcspn(line, "\r\n")] = 0;
    found = strlen(line + skip) < nameSize ? 1 : -1;
    if (found > 0) strcpy(name, line + skip);
    else errno = ERANGE;
  }
  fclose(f);
  return found;
}

int8_t IsThisFeatureInstalled(const char *featureName, uint32_t majorVersion)
{
  char name[1024];
  return find_product(featureName, majorVersion, -1, name, sizeof name) > 0;
}

int8_t IsComponentInstalledEx(const char *productCode, uint32_t majorVersion, uint32_t minorVersion, int32_t ignoreMinorVersion,
  uint8_t *isInstalled, char *friendlyName, int32_t *friendlyNameLength)
{
  int found = find_product(productCode, majorVersion, ignoreMinorVersion ? -1 : (long)minorVersion, friendlyName, *friendlyNameLength);
  if (found < 0) return 0;
  if (found == 0) friendlyName[0] = 0;
  *isInstalled = (uint8_t)found;
  *friendlyNameLength = (int32_t)strlen(friendlyName);
  return 1;
}

int8_t GetNameFromLicenseOption(const wchar16 *productCode, const wchar16 **options, int32_t numOptions,
  wchar16 *friendlyName, int32_t *friendlyNameSize)
{
  char code[64], name[4096], option[256];
  to_narrow(code, productCode, sizeof code);
  int found = find_product(code, -1, -1, name, sizeof name);
  if (found == 0) errno = ENOENT;
  if (found <= 0) return 0;
  for (int32_t i = 0; i < numOptions; i++)
  {
    to_narrow(option, options[i], sizeof option);
    if (strlen(name) + strlen(option) + 4 > sizeof name) { errno = ERANGE; return 0; }
    strcat(name, i == 0 ? " (" : ", ");
    strcat(name, option);
  }
  if (numOptions > 0) strcat(name, ")");
  if ((int32_t)strlen(name) + 1 > *friendlyNameSize) { errno = ERANGE; return 0; }
  to_wide(friendlyName, name);
  return 1;
}
