// The wall editor calls the shared geometry helpers (GeometryHelpers, part 190_part) by the name Fn.
global using Fn = GeometryHelpers;
