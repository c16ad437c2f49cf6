<?xml version="1.0" encoding="UTF-8"?>
<Mapa xmlns="http://www.intergraph.com/geomedia/gml" xmlns:gml="http://www.opengis.net/gml">
  <Obiekt gml:id="o1"><Wysokosc>5</Wysokosc></Obiekt>
  <Obiekt gml:id="o2"><Wysokosc>7</Wysokosc></Obiekt>
</Mapa>
