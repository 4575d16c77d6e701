/*
 * Exercises helpers from BaseLibrary with no database: amounts written out in words, an
 * encrypt/decrypt round trip on strings, and attribute-driven copying between two unrelated
 * classes. Both translators get the same source and pre-filled target and must agree, and a type
 * mismatch has to surface as TranslationException.
 */
using System;
using BaseLibrary;
using Xunit;

namespace PuntoDeVenta.Tests
{
    public class BaseLibraryTests
    {
        [Fact]
        public void NumeroATexto_WritesAmountsInWords()
        {
            Assert.Equal("Cero", NumeroATexto.EnLetras(0));
            // The fraction is written as hundredths after "con": 1234.5 gives "con 50/100", and
            // "y" joins tens and units only.
            Assert.Equal("Mil Doscientos Treinta y Cuatro con 50/100", NumeroATexto.EnLetras(1234.5));
            // A negative amount gets "Menos" in front of the words for its absolute value.
            Assert.Equal("Menos Doce con 50/100", NumeroATexto.EnLetras(-12.5));
        }

        [Fact]
        public void RijndaelSimple_RoundTripsText()
        {
            string cipher = "clave secreta".Encrypt();
            Assert.NotEqual("clave secreta", cipher);
            Assert.Equal("clave secreta", cipher.Decrypt());
        }

        public class Origen
        {
            public int id { get; set; }
            public string nombre { get; set; }
            public Origen padre { get; set; }
        }

        public class Destino
        {
            [FieldTranslation] public int id { get; set; }
            [FieldTranslation(FieldName = "nombre")] public string Nombre { get; set; }
            [FieldTranslation(FieldName = "nombre", ParentField = "padre")] public string NombrePadre { get; set; }
            [FieldTranslation(FieldName = "noExiste")] public string SinOrigen { get; set; }
        }

        [Fact]
        public void Translators_CopyMarkedMembers_FromParentToo_AndSkipMissingOnes()
        {
            // Only the parent's nombre is set, because NombrePadre reads nombre through padre.
            var origen = new Origen { id = 7, nombre = "hijo", padre = new Origen { nombre = "padre" } };

            // Each target starts with SinOrigen = "queda". Its FieldName "noExiste" matches
            // nothing on Origen, so the value must survive the copy untouched.
            var viaHelper = (Destino)TranslationHelper.TranslateTo(typeof(Origen), origen, typeof(Destino), new Destino { SinOrigen = "queda" });
            var viaTranslator = (Destino)ObjectTranslator.TranslateObject(typeof(Origen), origen, typeof(Destino), new Destino { SinOrigen = "queda" });

            foreach (var d in new[] { viaHelper, viaTranslator })
            {
                // A bare [FieldTranslation] maps id to the source member of the same name.
                Assert.Equal(7, d.id);
                Assert.Equal("hijo", d.Nombre);
                Assert.Equal("padre", d.NombrePadre);
                Assert.Equal("queda", d.SinOrigen);
            }
        }

        [Fact]
        public void Translators_WrapFailures_InTranslationException()
        {
            // The anonymous type's nombre is an int, while Destino.Nombre is a string, so the copy
            // cannot assign it.
            var mal = new { nombre = 5 };
            Assert.Throws<TranslationException>(() => TranslationHelper.TranslateTo(mal.GetType(), mal, typeof(Destino), new Destino()));
        }
    }
}
