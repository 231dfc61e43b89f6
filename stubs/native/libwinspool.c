/* Stand-in for the Windows print spooler (winspool.drv) and a receipt printer (which can't be had here):
   each document's raw bytes go to $SPOOL_DIR/<printer>_<unix-ms>_<seq>.prn (default /tmp/spool).
   Known printers: $SPOOL_PRINTERS (comma-separated) plus $SPOOL_DEFAULT (the default; unset/empty = none). */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>

typedef struct { char* pDocName; char* pOutputFile; char* pDatatype; } DOC_INFO_1A;
typedef struct { char name[256]; FILE* f; } Printer;

static int seq;

static const char* env(const char* k) { const char* v = getenv(k); return v ? v : ""; }

static int known(const char* name)
{
  const char* p = env("SPOOL_PRINTERS");
  size_t n = strlen(name);
  if (n == 0) return 0;
  if (strcmp(name, env("SPOOL_DEFAULT")) == 0) return 1;
  while (*p) {
    while (*p == ' ' || *p == ',') p++;
    const char* e = p + strcspn(p, ",");
    const char* t = e;
    while (t > p && t[-1] == ' ') t--;
    if ((size_t)(t - p) == n && strncmp(p, name, n) == 0) return 1;
    p = e;
  }
  return 0;
}

static void mkdirs(char* dir)
{
  for (char* s = dir + 1; *s; s++)
    if (*s == '/') { *s = 0; mkdir(dir, 0777); *s = '/'; }
  mkdir(dir, 0777);
}

int OpenPrinterA(const char* name, void** handle, void* defaults)
{
  Printer* p;
  if (!handle) return 0;
  *handle = NULL;
  if (!name || strlen(name) >= sizeof p->name || !known(name)) return 0;
  if (!(p = calloc(1, sizeof *p))) return 0;
  strcpy(p->name, name);
  *handle = p;
  return 1;
}

int StartDocPrinterA(void* h, int level, DOC_INFO_1A* di)
{
  Printer* p = h;
  char dir[1024], path[1600];
  struct timeval tv;
  int id;
  if (!p) return 0;
  if (p->f) { fclose(p->f); p->f = NULL; }
  snprintf(dir, sizeof dir, "%s", *env("SPOOL_DIR") ? env("SPOOL_DIR") : "/tmp/spool");
  mkdirs(dir);
  gettimeofday(&tv, NULL);
  id = __sync_add_and_fetch(&seq, 1);
  snprintf(path, sizeof path, "%s/%s_%lld_%d.prn", dir, p->name,
           (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000, id);
  p->f = fopen(path, "wb");
  return p->f ? id : 0;
}

int StartPagePrinter(void* h) { return h != NULL; }
int EndPagePrinter(void* h) { return h != NULL; }

int WritePrinter(void* h, const void* buf, int count, int* written)
{
  Printer* p = h;
  size_t n;
  if (written) *written = 0;
  if (!p || !p->f || count < 0 || (!buf && count)) return 0;
  n = fwrite(buf, 1, count, p->f);
  fflush(p->f);
  if (written) *written = (int)n;
  return n == (size_t)count;
}

int EndDocPrinter(void* h)
{
  Printer* p = h;
  int ok;
  if (!p || !p->f) return 0;
  ok = fclose(p->f) == 0;
  p->f = NULL;
  return ok;
}

int ClosePrinter(void* h)
{
  Printer* p = h;
  if (!p) return 0;
  if (p->f) fclose(p->f);
  free(p);
  return 1;
}

int GetDefaultPrinterA(char* buf, int* size)
{
  const char* d = env("SPOOL_DEFAULT");
  int need = (int)strlen(d) + 1;
  if (!size || !*d) return 0;
  if (!buf || *size < need) { *size = need; return 0; }
  memcpy(buf, d, need);
  *size = need;
  return 1;
}
