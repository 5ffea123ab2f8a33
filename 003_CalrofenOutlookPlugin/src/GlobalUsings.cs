// Caliburn.Micro.Core holds a LogManager of its own; the files that import both Caliburn.Micro and NLog log through NLog's.
global using LogManager = NLog.LogManager;
