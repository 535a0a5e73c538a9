namespace SYBETRO.Tools { }
