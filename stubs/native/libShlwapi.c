/* Stand-in for Shlwapi.dll's StrCmpLogicalW (which can't be had here): compares UTF-16 strings
   with digit runs by numeric value and everything else case-insensitively (ASCII letters). */
#include <stdint.h>

static int isdig(uint16_t c) { return c >= '0' && c <= '9'; }
static uint16_t fold(uint16_t c) { return (c >= 'A' && c <= 'Z') ? c + 32 : c; }

int StrCmpLogicalW(const uint16_t* a, const uint16_t* b)
{
  if (!a || !b) return (a != 0) - (b != 0);
  while (*a && *b) {
    if (isdig(*a) && isdig(*b)) {
      const uint16_t *ea, *eb;
      while (*a == '0') a++;
      while (*b == '0') b++;
      for (ea = a; isdig(*ea); ea++) ;
      for (eb = b; isdig(*eb); eb++) ;
      if (ea - a != eb - b) return (ea - a < eb - b) ? -1 : 1;
      for (; a < ea; a++, b++)
        if (*a != *b) return *a < *b ? -1 : 1;
      continue;  /* a == ea, b == eb now */
    }
    if (fold(*a) != fold(*b)) return fold(*a) < fold(*b) ? -1 : 1;
    a++; b++;
  }
  return (*a != 0) - (*b != 0);
}
